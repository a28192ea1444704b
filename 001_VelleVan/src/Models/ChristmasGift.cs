/*
 * Numbered message from a sender to a recipient, stamped with a DateTime value.
 */
using System;

namespace VelleVan.Models
{
    public class ChristmasGift
    {
        public int Id { get; set; }
        public string recipient { get; set; }
        public string sender { get; set; }
        public string message { get; set; }
        public DateTime date { get; set; }
    }
}
