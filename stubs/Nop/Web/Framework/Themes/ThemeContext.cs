// Stand-in for nopCommerce 4.90 (served by no package registry): working theme.
namespace Nop.Web.Framework.Themes;

public interface IThemeContext
{
    Task<string> GetWorkingThemeNameAsync();
}

public class ThemeContext : IThemeContext
{
    public Task<string> GetWorkingThemeNameAsync() => Task.FromResult("DefaultClean");
}
