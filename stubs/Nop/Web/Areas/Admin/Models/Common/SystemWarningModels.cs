// Stand-in for nopCommerce 4.90 (served by no package registry): system warnings of the admin area.
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Common;

public enum SystemWarningLevel
{
    Pass,
    Recommendation,
    CopyrightRemovalKey,
    Warning,
    Fail
}

public record SystemWarningModel : BaseNopModel
{
    public SystemWarningLevel Level { get; set; }
    public string Text { get; set; }
    public bool DontEncode { get; set; }
}

public class SystemWarningCreatedEvent
{
    public IList<SystemWarningModel> SystemWarnings { get; } = new List<SystemWarningModel>();
}
