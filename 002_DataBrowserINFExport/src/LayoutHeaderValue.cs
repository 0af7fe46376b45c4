/*
 * Holds a header id together with its row and column position.
 */
namespace DataBrowser.INF.Export
{
	class LayoutHeaderValue
	{
		public string Id { get; set; }
		public int Row { get; set; }
		public int Column { get; set; }
	}
}
