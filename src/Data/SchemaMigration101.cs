/*
 * Update migration that adds an integer PageGroupId column to CMSPage, with existing rows getting
 * the default 5. Down is empty, so a rollback leaves the column in place.
 */
using FluentMigrator;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data;
using Nop.Data.Extensions;
using Nop.Data.Migrations;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    [NopMigration("2021/05/15 11:05:23:6415432", "MelveVo.CMSManager 101 schema", MigrationProcessType.Update)]
    public class SchemaMigration101 : Migration
    {
        /// <summary>
        /// The existence check lets Up run again on a table that already has the column without
        /// failing.
        /// </summary>
        public override void Up()
        {
            //page group
            if (!Schema.Table(nameof(CMSPage)).Column("PageGroupId").Exists())
                Alter.Table(nameof(CMSPage)).AddColumn("PageGroupId").AsInt32().WithDefaultValue(5);
        }

        public override void Down()
        {
        }
    }
}
