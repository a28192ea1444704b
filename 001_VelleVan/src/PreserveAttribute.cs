/*
 * Marker attribute with a public AllMembers flag and no behaviour of its own.
 */
using System;
namespace VelleVan
{
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}
