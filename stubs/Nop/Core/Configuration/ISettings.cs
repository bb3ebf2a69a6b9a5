// Stand-in for nopCommerce 4.90 (served by no package registry): marker of a settings class.
namespace Nop.Core.Configuration;

public interface ISettings
{
}
