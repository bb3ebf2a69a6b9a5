/*
 * Tag name with a page count. It is not an entity and has no table.
 */
namespace MelveVo.Plugin.Misc.CMSManager.Domain
{
    public class PageTag
    {
        public string Name { get; set; }
        public int PageCount { get; set; }
    }
}
