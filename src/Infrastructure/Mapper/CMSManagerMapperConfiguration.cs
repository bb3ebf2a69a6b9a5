/*
 * Declares AutoMapper maps between the plugin's page, template, comment and settings entities and
 * their admin models. Pages, templates and settings map both ways, while comments map only from
 * entity to model.
 */
using AutoMapper;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using MelveVo.Plugin.Misc.CMSManager.Models.Admin;
using Nop.Web.Areas.Admin.Infrastructure.Mapper;

namespace MelveVo.Plugin.Misc.CMSManager.Infrastructure.Mapper;

/// <summary>
/// Represents the AutoMapper configuration of the plugin models (members without a match are left alone)
/// </summary>
public class CMSManagerMapperConfiguration : Profile, IOrderedMapperProfile
{
    public CMSManagerMapperConfiguration()
    {
        CreateMap<CMSPage, PageModel>(MemberList.None);
        CreateMap<PageModel, CMSPage>(MemberList.None);

        CreateMap<CMSPageComment, PageCommentModel>(MemberList.None);

        CreateMap<CMSPageTemplate, PageTemplateModel>(MemberList.None);
        CreateMap<PageTemplateModel, CMSPageTemplate>(MemberList.None);

        CreateMap<CMSManagerSettings, ConfigureModel>(MemberList.None);
        CreateMap<ConfigureModel, CMSManagerSettings>(MemberList.None);
    }

    /// <summary>
    /// Order decides where nopCommerce's mapper startup places this profile among the other ordered
    /// profiles.
    /// </summary>
    public int Order => 1;
}
