/*
 * Sets column details for the CMSPage table that the migration creates: CommentCount, Tags, Author
 * and MetaTitle may be null in the database, and the three strings get fixed maximum lengths.
 */
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    public class CMSPageBuilder : NopEntityBuilder<CMSPage>
    {
        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            // CommentCount is a non-nullable int in the entity but a nullable column here, so a
            // row written elsewhere with a null value would differ from the model.
            table.WithColumn(nameof(CMSPage.CommentCount)).AsInt32().Nullable()
                .WithColumn(nameof(CMSPage.Tags)).AsString(400).Nullable()
                .WithColumn(nameof(CMSPage.Author)).AsString(100).Nullable()
                .WithColumn(nameof(CMSPage.MetaTitle)).AsString(400).Nullable();
        }
    }
}
