/*
 * Plain data holder of four settable string properties; the empty constructor sets none.
 */
using System;

namespace VelleVan
{
    class Encryption
    {
        public String info { get; set; }
        public String status { get; set; }
        public String salt { get; set; }
        public String nosence { get; set; }
        public Encryption()
        {
        }
    }
}
