/*
 * Configures the page-to-group link table. PageId references CMSPage and cascades deletes to these
 * links. GroupId gets an index for lookups but no foreign key constraint.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    public class CMSPageGroupBuilder : NopEntityBuilder<CMSPageGroup>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(CMSPageGroup.PageId)).AsInt32().ForeignKey<CMSPage>(onDelete: Rule.Cascade)
                .WithColumn(nameof(CMSPageGroup.GroupId)).AsInt32().Indexed();
        }
    }
}
