/*
 * Self-description of a component: icon, display name, description, version and author.
 */
using System;
using System.Drawing;

namespace UniversalPackageBuilder3.Processor
{
    public interface IBasicInfo
    {
        Image Icon { get; }
        string Name { get; }
        string Description { get; }
        string Version { get; }
        string Author { get; }
    }
}
