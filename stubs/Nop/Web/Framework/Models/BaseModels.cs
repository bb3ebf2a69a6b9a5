// Stand-in for nopCommerce 4.90 (served by no package registry): base models and model interfaces.
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace Nop.Web.Framework.Models;

public record BaseNopModel;

public record BaseNopEntityModel : BaseNopModel
{
    public virtual int Id { get; set; }
}

public abstract record BaseSearchModel : BaseNopModel
{
    public int Page => Start / Length + 1;
    public int PageSize => Length;
    public string AvailablePageSizes { get; set; }
    public string Draw { get; set; }
    public int Start { get; set; }
    public int Length { get; set; } = 15;

    /// <summary>
    /// These sizes are fixed here, while nopCommerce reads the default and popup grid page sizes
    /// and the size list from AdminAreaSettings.
    /// </summary>
    public void SetGridPageSize() => SetGridPageSize(15, "7, 15, 20, 50, 100");

    public void SetPopupGridPageSize() => SetGridPageSize(7, "7, 15, 20, 50, 100");

    public void SetGridPageSize(int pageSize, string availablePageSizes = null)
    {
        Start = 0;
        Length = pageSize;
        AvailablePageSizes = availablePageSizes;
    }
}

public abstract record BasePagedListModel<T> : BaseNopModel where T : BaseNopModel
{
    [JsonPropertyName("data")] public IEnumerable<T> Data { get; set; }
    [JsonPropertyName("draw")] public string Draw { get; set; }
    [JsonPropertyName("recordsFiltered")] public int RecordsFiltered { get; set; }
    [JsonPropertyName("recordsTotal")] public int RecordsTotal { get; set; }
}

public interface ILocalizedLocaleModel
{
    int LanguageId { get; set; }
}

public interface ILocalizedModel;

public interface ILocalizedModel<TLocalizedModel> : ILocalizedModel
{
    IList<TLocalizedModel> Locales { get; set; }
}

public interface IAclSupportedModel
{
    IList<int> SelectedCustomerRoleIds { get; set; }
    IList<SelectListItem> AvailableCustomerRoles { get; set; }
}

public interface IStoreMappingSupportedModel
{
    IList<int> SelectedStoreIds { get; set; }
    IList<SelectListItem> AvailableStores { get; set; }
}

public interface ISettingsModel
{
    int ActiveStoreScopeConfiguration { get; set; }
}
