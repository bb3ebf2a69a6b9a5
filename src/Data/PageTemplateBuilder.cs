/*
 * Configures the template table. Name and ViewPath are required strings of up to 400 characters,
 * so the database rejects inserting a template that lacks either value.
 */
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    public class PageTemplateBuilder : NopEntityBuilder<CMSPageTemplate>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(CMSPageTemplate.Name)).AsString(400).NotNullable()
                .WithColumn(nameof(CMSPageTemplate.ViewPath)).AsString(400).NotNullable();
        }
    }
}
