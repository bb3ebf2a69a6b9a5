// Stand-in for nopCommerce 4.90 (served by no package registry): products, categories and manufacturers.
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Stores;

namespace Nop.Services.Catalog;

public interface IProductService
{
    Task<Product> GetProductByIdAsync(int productId);
    Task<IList<Product>> GetProductsByIdsAsync(int[] productIds);
    Task<IList<Product>> GetAllProductsDisplayedOnHomepageAsync();
    Task<IList<Product>> SearchProductsAsync(int pageIndex = 0, int pageSize = int.MaxValue);
    bool ProductIsAvailable(Product product, DateTime? dateTime = null);
}

public class ProductService : IProductService
{
    private readonly IRepository<Product> _productRepository;

    public ProductService(IRepository<Product> productRepository) => _productRepository = productRepository;

    /// <summary>
    /// No cache key function is passed, so every call queries the table. nopCommerce's
    /// ProductService passes a default one and serves the product from cache.
    /// </summary>
    public async Task<Product> GetProductByIdAsync(int productId) => productId == 0 ? null : await _productRepository.GetByIdAsync(productId);

    public Task<IList<Product>> GetProductsByIdsAsync(int[] productIds)
    {
        if (productIds == null || productIds.Length == 0)
            return Task.FromResult<IList<Product>>(new List<Product>());
        var products = _productRepository.Table.Where(p => productIds.Contains(p.Id)).ToList();
        return Task.FromResult<IList<Product>>(productIds.Select(id => products.FirstOrDefault(p => p.Id == id)).Where(p => p != null).ToList());
    }

    public Task<IList<Product>> GetAllProductsDisplayedOnHomepageAsync() =>
        Task.FromResult<IList<Product>>(_productRepository.Table.Where(p => p.Published && !p.Deleted && p.ShowOnHomepage)
            .OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id).ToList());

    /// <summary>
    /// Returns a plain list holding one page, filtered only on published and not deleted.
    /// nopCommerce's search takes many filters and returns a paged list with a total count.
    /// </summary>
    public Task<IList<Product>> SearchProductsAsync(int pageIndex = 0, int pageSize = int.MaxValue) =>
        Task.FromResult<IList<Product>>(_productRepository.Table.Where(p => !p.Deleted && p.Published)
            .OrderBy(p => p.DisplayOrder).ThenBy(p => p.Id).ToList().Skip(pageIndex * pageSize).Take(pageSize).ToList());

    public bool ProductIsAvailable(Product product, DateTime? dateTime = null)
    {
        ArgumentNullException.ThrowIfNull(product);
        var now = dateTime ?? DateTime.UtcNow;
        return (!product.AvailableStartDateTimeUtc.HasValue || product.AvailableStartDateTimeUtc.Value <= now)
            && (!product.AvailableEndDateTimeUtc.HasValue || product.AvailableEndDateTimeUtc.Value >= now);
    }
}

public interface ICategoryService
{
    Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false);
    Task<Category> GetCategoryByIdAsync(int categoryId);
    Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>", int languageId = 0);
    Task<IList<ProductCategory>> GetProductCategoriesByCategoryIdAsync(int categoryId, bool showHidden = false);
    Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false);
}

public class CategoryService : ICategoryService
{
    private readonly IRepository<Category> _categoryRepository;
    private readonly IRepository<ProductCategory> _productCategoryRepository;
    private readonly IRepository<Product> _productRepository;
    private readonly IAclService _aclService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly ILocalizationService _localizationService;
    private readonly IWorkContext _workContext;

    public CategoryService(IRepository<Category> categoryRepository, IRepository<ProductCategory> productCategoryRepository,
        IRepository<Product> productRepository, IAclService aclService, IStoreMappingService storeMappingService,
        ILocalizationService localizationService, IWorkContext workContext)
    {
        _categoryRepository = categoryRepository;
        _productCategoryRepository = productCategoryRepository;
        _productRepository = productRepository;
        _aclService = aclService;
        _storeMappingService = storeMappingService;
        _localizationService = localizationService;
        _workContext = workContext;
    }

    public async Task<IList<Category>> GetAllCategoriesAsync(int storeId = 0, bool showHidden = false)
    {
        var query = _categoryRepository.Table.Where(c => !c.Deleted && (showHidden || c.Published));
        if (!showHidden)
        {
            query = await _storeMappingService.ApplyStoreMapping(query, storeId);
            query = await _aclService.ApplyAcl(query, await _workContext.GetCurrentCustomerAsync());
        }
        return query.OrderBy(c => c.ParentCategoryId).ThenBy(c => c.DisplayOrder).ThenBy(c => c.Id).ToList();
    }

    public async Task<Category> GetCategoryByIdAsync(int categoryId) => categoryId == 0 ? null : await _categoryRepository.GetByIdAsync(categoryId);

    public async Task<string> GetFormattedBreadCrumbAsync(Category category, IList<Category> allCategories = null, string separator = ">>", int languageId = 0)
    {
        var names = new List<string>();
        var visited = new HashSet<int>();
        // Follows the parents without the published, ACL and store checks that nopCommerce's
        // breadcrumb applies to each category unless showHidden is set. A cycle stops at the first
        // Id seen twice.
        while (category != null && !category.Deleted && visited.Add(category.Id))
        {
            names.Insert(0, await _localizationService.GetLocalizedAsync(category, x => x.Name, languageId == 0 ? null : languageId));
            var parentId = category.ParentCategoryId;
            category = parentId == 0 ? null : allCategories?.FirstOrDefault(c => c.Id == parentId) ?? await GetCategoryByIdAsync(parentId);
        }
        return string.Join($" {separator} ", names);
    }

    public Task<IList<ProductCategory>> GetProductCategoriesByCategoryIdAsync(int categoryId, bool showHidden = false)
    {
        var query = from pc in _productCategoryRepository.Table
                    join p in _productRepository.Table on pc.ProductId equals p.Id
                    where pc.CategoryId == categoryId && !p.Deleted && (showHidden || p.Published)
                    orderby pc.DisplayOrder, pc.Id
                    select pc;
        return Task.FromResult<IList<ProductCategory>>(query.ToList());
    }

    /// <summary>
    /// Filters categories only on Deleted and Published. When showHidden is false, nopCommerce also
    /// limits them by ACL and store mapping.
    /// </summary>
    public Task<IList<ProductCategory>> GetProductCategoriesByProductIdAsync(int productId, bool showHidden = false)
    {
        var query = from pc in _productCategoryRepository.Table
                    join c in _categoryRepository.Table on pc.CategoryId equals c.Id
                    where pc.ProductId == productId && !c.Deleted && (showHidden || c.Published)
                    orderby pc.DisplayOrder, pc.Id
                    select pc;
        return Task.FromResult<IList<ProductCategory>>(query.ToList());
    }
}

public interface IManufacturerService
{
    Task<IList<Manufacturer>> GetAllManufacturersAsync(int storeId = 0, bool showHidden = false);
    Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId);
    Task<IList<ProductManufacturer>> GetProductManufacturersByManufacturerIdAsync(int manufacturerId, bool showHidden = false);
    Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false);
}

public class ManufacturerService : IManufacturerService
{
    private readonly IRepository<Manufacturer> _manufacturerRepository;
    private readonly IRepository<ProductManufacturer> _productManufacturerRepository;
    private readonly IRepository<Product> _productRepository;
    private readonly IAclService _aclService;
    private readonly IStoreMappingService _storeMappingService;
    private readonly IWorkContext _workContext;

    public ManufacturerService(IRepository<Manufacturer> manufacturerRepository, IRepository<ProductManufacturer> productManufacturerRepository,
        IRepository<Product> productRepository, IAclService aclService, IStoreMappingService storeMappingService, IWorkContext workContext)
    {
        _manufacturerRepository = manufacturerRepository;
        _productManufacturerRepository = productManufacturerRepository;
        _productRepository = productRepository;
        _aclService = aclService;
        _storeMappingService = storeMappingService;
        _workContext = workContext;
    }

    public async Task<IList<Manufacturer>> GetAllManufacturersAsync(int storeId = 0, bool showHidden = false)
    {
        var query = _manufacturerRepository.Table.Where(m => !m.Deleted && (showHidden || m.Published));
        if (!showHidden)
        {
            query = await _storeMappingService.ApplyStoreMapping(query, storeId);
            query = await _aclService.ApplyAcl(query, await _workContext.GetCurrentCustomerAsync());
        }
        return query.OrderBy(m => m.DisplayOrder).ThenBy(m => m.Id).ToList();
    }

    public async Task<Manufacturer> GetManufacturerByIdAsync(int manufacturerId) =>
        manufacturerId == 0 ? null : await _manufacturerRepository.GetByIdAsync(manufacturerId);

    public Task<IList<ProductManufacturer>> GetProductManufacturersByManufacturerIdAsync(int manufacturerId, bool showHidden = false)
    {
        var query = from pm in _productManufacturerRepository.Table
                    join p in _productRepository.Table on pm.ProductId equals p.Id
                    where pm.ManufacturerId == manufacturerId && !p.Deleted && (showHidden || p.Published)
                    orderby pm.DisplayOrder, pm.Id
                    select pm;
        return Task.FromResult<IList<ProductManufacturer>>(query.ToList());
    }

    /// <summary>
    /// Like the category lookup, this checks no ACL or store mapping. nopCommerce applies both to
    /// the manufacturers when showHidden is false.
    /// </summary>
    public Task<IList<ProductManufacturer>> GetProductManufacturersByProductIdAsync(int productId, bool showHidden = false)
    {
        var query = from pm in _productManufacturerRepository.Table
                    join m in _manufacturerRepository.Table on pm.ManufacturerId equals m.Id
                    where pm.ProductId == productId && !m.Deleted && (showHidden || m.Published)
                    orderby pm.DisplayOrder, pm.Id
                    select pm;
        return Task.FromResult<IList<ProductManufacturer>>(query.ToList());
    }
}
