/*
 * Configures the page-to-category link table. PageId is a foreign key to CMSPage with cascade
 * delete, so removing a page removes its category links. CategoryId is only indexed, with no
 * foreign key.
 */
using System.Data;
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    public class CMSPageCategoryBuilder : NopEntityBuilder<CMSPageCategory>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(CMSPageCategory.PageId)).AsInt32().ForeignKey<CMSPage>(onDelete: Rule.Cascade)
                .WithColumn(nameof(CMSPageCategory.CategoryId)).AsInt32().Indexed();
        }
    }
}
