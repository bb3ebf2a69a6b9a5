/*
 * Maps each plugin entity type to a table name that is the same as its class name, and supplies an
 * empty column map, for the Nop data mapping layer to read when naming tables and columns.
 */
using System;
using System.Collections.Generic;
using MelveVo.Plugin.Misc.CMSManager.Domain;
using Nop.Data.Mapping;

namespace MelveVo.Plugin.Misc.CMSManager.Data
{
    public class BaseNameCompatibility : INameCompatibility
    {
        /// <summary>
        /// A new dictionary is built on every read, so a caller that edits the result does not
        /// change later reads.
        /// </summary>
        public Dictionary<Type, string> TableNames => new Dictionary<Type, string>
        {
            { typeof(CMSPage), nameof(CMSPage) },
            { typeof(CMSPageProduct), nameof(CMSPageProduct) },
            { typeof(CMSPageCategory), nameof(CMSPageCategory) },
            { typeof(CMSPageManufacturer), nameof(CMSPageManufacturer) },
            { typeof(CMSPageComment), nameof(CMSPageComment) },
            { typeof(CMSPageTemplate), nameof(CMSPageTemplate) },
            { typeof(CMSPageGroup), nameof(CMSPageGroup) }
        };

        /// <summary>
        /// Empty, so no column name overrides are supplied.
        /// </summary>
        public Dictionary<(Type, string), string> ColumnName => new Dictionary<(Type, string), string>
        {
        };
    }
}
