// Stand-in for nopCommerce 4.90 (served by no package registry): blog settings (namespace imported by the plugin).
using Nop.Core.Configuration;

namespace Nop.Core.Domain.Blogs;

public class BlogSettings : ISettings
{
    public bool Enabled { get; set; } = true;
}
