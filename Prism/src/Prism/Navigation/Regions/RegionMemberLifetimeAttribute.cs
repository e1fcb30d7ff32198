/*
 * Class-level attribute carrying a KeepAlive flag that defaults to true; it may appear once per
 * class and is inherited by subclasses.
 */
using System;

namespace Prism.Navigation.Regions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class RegionMemberLifetimeAttribute : Attribute
    {
        public bool KeepAlive { get; set; } = true;
    }
}
