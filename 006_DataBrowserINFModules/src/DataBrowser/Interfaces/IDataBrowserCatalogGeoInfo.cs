namespace DataBrowser.Interfaces;

/// <summary>
/// Geographic information of the catalog.
/// </summary>
public interface IDataBrowserCatalogGeoInfo
{
}
