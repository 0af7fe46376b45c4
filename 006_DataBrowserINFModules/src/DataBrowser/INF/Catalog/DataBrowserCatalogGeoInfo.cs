using DataBrowser.Interfaces;

namespace DataBrowser.INF.Catalog;

/// <summary>
/// Geographic information of the catalog.
/// </summary>
public class DataBrowserCatalogGeoInfo : IDataBrowserCatalogGeoInfo
{
}
