/*
 * Installation migration for the plugin's seven tables. Up first drops any matching existing
 * tables and then creates each table from its entity type, with the builders supplying column
 * details. Down drops the same set of tables. CMSPage is created before the others, because the
 * product, category, manufacturer, comment and group tables declare foreign keys to it.
 */
using FluentMigrator;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data;
using Nop.Data.Extensions;
using Nop.Data.Migrations;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    /// <summary>
    /// MigrationProcessType.Installation ties this migration to plugin install rather than to an
    /// update run.
    /// </summary>
    [NopMigration("2020/09/21 16:19:23:6451431", "MelveVo.CMSManager base schema", MigrationProcessType.Installation)]
    public class SchemaMigration : Migration
    {
        public override void Up()
        {
            // Clears out tables from an earlier install so that the creates below do not collide
            // with tables that already exist.
            DeleteMainTables();

            //create tables
            Create.TableFor<CMSPage>();
            // These come after CMSPage, so their PageId foreign keys have a table to reference.
            Create.TableFor<CMSPageProduct>();
            Create.TableFor<CMSPageCategory>();
            Create.TableFor<CMSPageManufacturer>();
            Create.TableFor<CMSPageComment>();
            Create.TableFor<CMSPageTemplate>();
            Create.TableFor<CMSPageGroup>();
        }

        public override void Down()
        {
            // Rollback removes all seven tables through the same checked deletes that Up uses.
            DeleteMainTables();
        }

        #region Utilities

        /// <summary>
        /// A table is dropped only if it has the version column named in CMSManagerDefaults. A
        /// missing table, or one without that column, fails the check and is left alone.
        /// </summary>
        private void DeleteMainTables()
        {
            if (Schema.Table(nameof(CMSPage)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPage));

            if (Schema.Table(nameof(CMSPageProduct)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPageProduct));

            if (Schema.Table(nameof(CMSPageCategory)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPageCategory));

            if (Schema.Table(nameof(CMSPageManufacturer)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPageManufacturer));

            if (Schema.Table(nameof(CMSPageComment)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPageComment));

            if (Schema.Table(nameof(CMSPageTemplate)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPageTemplate));

            if (Schema.Table(nameof(CMSPageGroup)).Column(CMSManagerDefaults.NopVersionColumnName).Exists())
                Delete.Table(nameof(CMSPageGroup));
        }

        #endregion
    }
}
