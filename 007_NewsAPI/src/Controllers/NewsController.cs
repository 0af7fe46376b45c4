/*
 * Serves HTTP endpoints that read, list, export, create, update and delete news items, each linked
 * to nodes through relation rows in the same database context. Reading by id, listing all,
 * creating, updating and deleting ask the authorization helper whether the request headers grant
 * "ManageNews" on the linked nodes, passing the core service URL from configuration. The
 * latest-news and export actions filter by node, visibility and date window. Listing and export
 * first resolve the caller's language from headers to pick the localized DTO. Export sorts valid
 * news, hands the list to the exporter the factory gives for the format, and streams back the file
 * it writes.
 */
using Databrowser.API.INF.Authorization;
using DatabrowserAPI.INF.Domain.Configuration;
using DatabrowserAPI.Utility.HttpHeader;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NewsModel = News.API.Model.NewsEntity;
using News.API.Dto;
using News.API.Model;
using News.API.Infrastructure;
using News.API.Export;

namespace News.API.Controllers
{
    [ApiController]
    [Route("[controller]")]
    public class NewsController : ControllerBase
    {
        /// <summary>
        /// Database context holding both news entities and news-to-node relation rows; every action
        /// reads or writes through it.
        /// </summary>
        private readonly NewsDBContext _newsContext;
        private readonly ILogger<NewsController> _logger;
        /// <summary>
        /// Its Url is passed to every authorization check as the core service address.
        /// </summary>
        private readonly CoreServiceConfig _coreServiceConfig;
        /// <summary>
        /// Language resolved from request headers before localized DTOs are built; its current
        /// value is handed to the resolver as the second argument.
        /// </summary>
        private string _userLang;
        /// <summary>
        /// Supplies the exporter for a format name; ExportNews answers 400 when it yields null.
        /// </summary>
        private readonly IExporterFactory _exporterFactory;

        public NewsController(
            NewsDBContext context,
            ILogger<NewsController> logger,
            IOptions<CoreServiceConfig> config,
            IExporterFactory exporterFactory)
        {
            // Only the context is null-checked; the options value is read once here and kept.
            _newsContext = context ?? throw new ArgumentNullException(nameof(context));
            _logger = logger;
            _coreServiceConfig = config.Value;
            _exporterFactory = exporterFactory;
        }

        [HttpGet]
        [Route("{id:int}")]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        [ProducesResponseType(typeof(NewsDtoAllLang), 200)]
        public async Task<ActionResult<NewsDtoAllLang>> NewsByIdAsync(int id)
        {
            // Ids of zero or below are rejected before any query.
            if (id <= 0)
            {
                _logger.LogDebug("Parameter id < 0");

                return BadRequest();
            }

            var news = await _newsContext.NewsEntities.SingleOrDefaultAsync(ci => ci.Id == id);

            if (news == null)
            {
                _logger.LogDebug("News with id {id} not found", id);

                // A missing item answers 400, the same as an invalid id.
                return BadRequest();
            }

            // Ids of every node linked to the item; authorization is decided on this whole list,
            // and the same list is returned in the DTO.
            var nodes = _newsContext.NewsNodes.Where(x => x.NewsEntityId == news.Id).Select(x => x.NodeId).ToList();

            // An item with no linked node answers 401 without calling the authorization helper.
            if (nodes == null || !nodes.Any())
            {
                _logger.LogDebug("News with id  {newsId} not associated to any node", news.Id);

                return Unauthorized();
            }

            var isAuthorized = VerifyAuthorization.IsAuthorized(nodes, Request.Headers, _logger, "ManageNews",
                                                          _coreServiceConfig.Url);

            if (!isAuthorized)
            {
                _logger.LogDebug("News with id  {newsId} not authorized to current user", news.Id);

                return Unauthorized();
            }

            // The converter takes only the entity, so node ids are attached afterwards.
            var newsDto = NewsDtoAllLang.ConvertFromEntity(news);
            newsDto.Nodes = nodes;

            return Ok(newsDto);
        }

        [HttpGet]
        [Route("all/")]
        [ProducesResponseType(typeof(List<NewsDtoLang>), 200)]
        [ProducesResponseType(401)]
        public async Task<ActionResult<List<NewsDtoLang>>> GetAllNews()
        {
            // Stays empty, and is still returned with 200, when the table has no rows or the
            // caller is authorized for none.
            var lstNews = new List<NewsDtoLang>();
            var lstNewsEntity = await _newsContext.NewsEntities.ToListAsync();
            if (lstNewsEntity == null || !lstNewsEntity.Any())
            {
                _logger.LogDebug("News not found");

                return Ok(lstNews);
            }

            _userLang = LanguageUtility.GetUserLanguage(Request.Headers, _userLang);

            // Each item costs its own node query and authorization call; items with no node or
            // failing authorization are skipped silently.
            foreach (var news in lstNewsEntity)
            {
                var nodes = _newsContext.NewsNodes.Where(x => x.NewsEntityId == news.Id).Select(x => x.NodeId).ToList();

                if (nodes == null || !nodes.Any())
                {
                    _logger.LogDebug("News with id  {newsId} not associated to any node", news.Id);

                    continue;
                }

                var isAuthorized = VerifyAuthorization.IsAuthorized(nodes, Request.Headers, _logger, "ManageNews",
                                                     _coreServiceConfig.Url);
                if (!isAuthorized)
                {
                    _logger.LogDebug("News with id  {newsId} not authorized to current user", news.Id);

                    continue;
                }

                var newsDto = NewsDtoLang.ConvertFromEntity(news, _userLang);
                newsDto.Nodes = nodes;
                lstNews.Add(newsDto);
            }

            if (!lstNews.Any())
            {
                _logger.LogDebug("News not found");
            }
            _logger.LogDebug("News found");

            // Ascending Id gives a stable order regardless of how rows came back.
            var lstNewsOrdered = lstNews.OrderBy(n => n.Id).ToList();

            return Ok(lstNewsOrdered);
        }

        [HttpGet]
        [Route("latest/{nodeId}")]
        [ProducesResponseType(typeof(List<NewsDtoLang>), 200)]
        public async Task<ActionResult<List<NewsDtoLang>>> GetLatestNews(int nodeId, [FromQuery] int? n)
        {
            var latestNews = new List<NewsDtoLang>();
            // Deferred query; it runs when Any and the loop below enumerate it.
            var newsNodesForNodeId = _newsContext.NewsNodes.Where(x => x.NodeId == nodeId);

            // A node with no links returns an empty list with 200.
            if (newsNodesForNodeId == null || !newsNodesForNodeId.Any())
            {
                _logger.LogDebug("Node {nodeId} has not news", nodeId);

                return Ok(latestNews);
            }

            _userLang = LanguageUtility.GetUserLanguage(Request.Headers, _userLang);

            // Only the UTC calendar date is compared, so validity flips at UTC midnight.
            var currentDate = DateTime.UtcNow.Date;

            foreach (var newsNode in newsNodesForNodeId)
            {
                // Hidden items come back as null and are skipped, as are items outside their date
                // window.
                var news = await _newsContext.NewsEntities.SingleOrDefaultAsync(ne => ne.Id == newsNode.NewsEntityId && ne.Visible);

                if (news != null && NewsIsValid(news, currentDate))
                {
                    var newsDto = NewsDtoLang.ConvertFromEntity(news, _userLang);
                    latestNews.Add(newsDto);
                }
            }

            if (!latestNews.Any())
            {
                _logger.LogDebug("Valid News for Node {nodeId} not found", nodeId);
            }
            _logger.LogDebug("News found");

            //order by sticky and date
            var orderedNewsDto = latestNews.OrderByDescending(n => n.Sticky).ThenByDescending(by => by.NewsDate).ToList();

            // Sticky items come first (true sorts above false when descending), then newest
            // NewsDate; n trims after sorting, so five valid items with n=3 return the top three,
            // and no n returns all.
            if (n != null)
            {
                // Take with zero or a negative n yields an empty list.
                orderedNewsDto = orderedNewsDto.Take((int)n).ToList();
            }

            return Ok(orderedNewsDto);
        }

        /// <summary>
        /// Start and end are optional and inclusive, compared by date only: with both set to today
        /// the item is valid, a start of tomorrow makes it invalid, and no dates at all is always
        /// valid.
        /// </summary>
        private bool NewsIsValid(NewsModel news, DateTime currentDate)
        {
            var dateValid = !news.StartDate.HasValue || news.StartDate.Value.Date <= currentDate;
            var endDateValid = !news.EndDate.HasValue || news.EndDate.Value.Date >= currentDate;

            return dateValid && endDateValid;
        }

        [HttpPost]
        [Route("export/{nodeId}/{format?}")]
        [ProducesResponseType(typeof(System.IO.File), 200)]
        public async Task<ActionResult> ExportNews([FromBody] Dictionary<string, string> translations, int nodeId, string format = "excel")
        {
            // The route default "excel" and any casing of it pass; any other format answers 400
            // naming it.
            List<string> lstValidFormats = new List<string>() { "EXCEL" };
            format = format.ToUpperInvariant();

            if (!lstValidFormats.Contains(format))
            {
                return BadRequest($"Format {format} not recognized");
            }

            var latestNews = new List<NewsDtoLang>();
            // There is no early return for a node without news; an empty list still goes to the
            // exporter.
            IQueryable<RelNewsNode> newsNodesForNodeId = _newsContext.NewsNodes.Where(x => x.NodeId == nodeId);

            _userLang = LanguageUtility.GetUserLanguage(Request.Headers, _userLang);

            var currentDate = DateTime.UtcNow.Date;

            foreach (var newsNode in newsNodesForNodeId != null ? newsNodesForNodeId.ToList() : null)
            {
                var news = await _newsContext.NewsEntities.SingleOrDefaultAsync(ne => ne.Id == newsNode.NewsEntityId && ne.Visible);

                if (news != null && NewsIsValid(news, currentDate))
                {
                    var newsDto = NewsDtoLang.ConvertFromEntity(news, _userLang);
                    latestNews.Add(newsDto);
                }
            }

            if (!latestNews.Any())
            {
                _logger.LogDebug("Valid News for Node {nodeId} not found", nodeId);
            }
            _logger.LogDebug("News found");

            //order by sticky and date
            latestNews = latestNews.OrderByDescending(n => n.Sticky).ThenByDescending(n => n.NewsDate).ToList();

            // Both branches give the Excel content type, the only format accepted above.
            string content_type = "application/vnd.ms-excel";
            if (format == "EXCEL")
                content_type = "application/vnd.ms-excel";

            // A null exporter or an empty returned path both answer 400 with no body.
            IExporter exporter = _exporterFactory.GetExporter(format);
            if (exporter == null)
            {
                return BadRequest();
            }
            // The exporter writes the file and returns its path; the body's translations and the
            // resolved language pass through unchanged.
            var filename = exporter.Export(latestNews, translations, _userLang);
            if (string.IsNullOrEmpty(filename))
            {
                return BadRequest();
            }

            // Only the file-name part of the path is offered as the download name.
            string friendlyName = Path.GetFileName(filename);
            // DeleteOnClose removes the written file once the stream is disposed, which the file
            // result does after sending; FileShare.None keeps other opens out meanwhile.
            var fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose);
            return File(fs, content_type, friendlyName);
        }

        [Route("")]
        [HttpPost]
        [ProducesResponseType(typeof(int), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<ActionResult> CreateNewsAsync([FromBody] NewsDtoAllLang newsDtoAllLang, [FromQuery] string nodeIds)
        {
            if (string.IsNullOrWhiteSpace(nodeIds))
            {
                _logger.LogDebug("List of nodes not defined");

                return BadRequest("List of nodes not defined");
            }

            // A list with an empty segment, such as "1,,2", or a non-numeric id is a bad request.
            var lstNodeidsStr = nodeIds.Split(',');
            // int.TryParse with default styles accepts surrounding spaces, so "1, 2" passes while
            // "a,2" fails.
            if (lstNodeidsStr == null || !lstNodeidsStr.Any() || lstNodeidsStr.Any(id => !int.TryParse(id, out _)))
            {
                _logger.LogDebug("List of nodes not defined");

                return BadRequest("List of nodes not defined");
            }

            // Duplicates collapse in the set, so "4,4,7" links the item to nodes 4 and 7 once each
            // and authorizes that pair.
            var lstNodesIds = lstNodeidsStr.Select(int.Parse).ToHashSet();
            // The caller must be authorized for all requested nodes before anything is written.
            var isAuthorized = VerifyAuthorization.IsAuthorized(lstNodesIds.ToList(), Request.Headers, _logger, "ManageNews", _coreServiceConfig.Url);

            if (!isAuthorized)
            {
                return Unauthorized();
            }

            var newItem = NewsDtoAllLang.ConvertToEntity(newsDtoAllLang);

            _newsContext.NewsEntities.Add(newItem);
            // Saving the entity first makes its key, as set on save, available for the relation
            // rows built below.
            await _newsContext.SaveChangesAsync();

            foreach (var id in lstNodesIds)
            {
                var newsNode = new RelNewsNode()
                {
                    NewsEntityId = newItem.Id,
                    NodeId = id,
                };
                _newsContext.NewsNodes.Add(newsNode);
            }

            await _newsContext.SaveChangesAsync();

            // The new key is the response body.
            return Ok(newItem.Id);
        }

        [Route("")]
        [HttpPut]
        [ProducesResponseType(400)]
        [ProducesResponseType(typeof(bool), 200)]
        [ProducesResponseType(401)]
        public async Task<ActionResult> UpdateNewsAsync([FromBody] NewsDtoAllLang newsToUpdate, [FromQuery] string nodeIds)
        {
            // Only existence is checked; the stored entity is replaced below by one converted from
            // the DTO.
            var newsExists = await _newsContext.NewsEntities.AnyAsync(i => i.Id == newsToUpdate.Id);

            if (!newsExists)
            {
                _logger.LogDebug("News with id  {id} not found", newsToUpdate.Id);

                return BadRequest($"News with id {newsToUpdate.Id} not found.");
            }

            // A missing nodeIds query value gives null here and answers 400 with the same message
            // as malformed ids.
            var lstNodeidsStr = nodeIds?.Split(',');
            if (lstNodeidsStr == null || !lstNodeidsStr.Any() || lstNodeidsStr.Any(id => !int.TryParse(id, out _)))
            {
                _logger.LogDebug("List of nodes not defined");

                return BadRequest("List of nodes not defined");
            }

            var newLstNodeIds = lstNodeidsStr.Select(int.Parse).ToHashSet();
            // Authorization covers old and new nodes together, so rights on dropped nodes are
            // needed too: existing links {1,2} and requested {2,3} check {1,2,3}.
            var allNodeIds = new HashSet<int>(newLstNodeIds);

            //get existing relations node news
            var newsNodesForNewsId = _newsContext.NewsNodes.Where(n => n.NewsEntityId == newsToUpdate.Id);
            // The query runs again on each enumeration, here and in the removal loop below.
            if (newsNodesForNewsId != null)
                foreach (var newsNode in newsNodesForNewsId)
                {
                    allNodeIds.Add(newsNode.NodeId);
                }

            var isAuthorized = VerifyAuthorization.IsAuthorized(allNodeIds.ToList(), Request.Headers, _logger, "ManageNews",
                                                      _coreServiceConfig.Url);

            if (!isAuthorized)
            {
                return Unauthorized();
            }

            //delete previous relations

            if (newsNodesForNewsId != null)
                foreach (var newsNode in newsNodesForNewsId)
                {
                    // Every existing link is removed, including ones also requested; those are
                    // re-added after the entity is saved.
                    _newsContext.NewsNodes.Remove(newsNode);
                }

            var newsItem = NewsDtoAllLang.ConvertToEntity(newsToUpdate);

            // Update marks every property of the converted entity as modified, so the row takes
            // all its values from the DTO.
            _newsContext.NewsEntities.Update(newsItem);
            // This save applies the link removals and the entity update together.
            await _newsContext.SaveChangesAsync();


            //add news node relations
            foreach (var nodeId in newLstNodeIds)
            {
                var newsNode = new RelNewsNode()
                {
                    NewsEntityId = newsToUpdate.Id,
                    NodeId = nodeId,
                };
                _newsContext.NewsNodes.Add(newsNode);
            }

            await _newsContext.SaveChangesAsync();
            _logger.LogDebug("News with id  {id} updated", newsToUpdate.Id);

            return Ok(true);
        }

        [Route("{id}")]
        [HttpDelete]
        [ProducesResponseType(typeof(bool), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(401)]
        public async Task<ActionResult> DeleteNewsAsync(int id)
        {
            // Synchronous lookup; a missing item answers 400.
            var news = _newsContext.NewsEntities.SingleOrDefault(x => x.Id == id);
            if (news == null)
            {
                _logger.LogDebug("News with id  {id} not found", id);

                return BadRequest($"News with id  {id} not found");
            }

            var newsNodesForNewsId = _newsContext.NewsNodes.Where(n => n.NewsEntityId == id);

            // An item with no link answers 400 and is left in place, as there is no node to
            // authorize against.
            if (newsNodesForNewsId == null || !newsNodesForNewsId.Any())
            {
                _logger.LogDebug("News with id  {id} not associated to any node", id);

                return BadRequest($"News with id  {id} not associated to any node");
            }

            var lstNodeids = newsNodesForNewsId.Select(n => n.NodeId).ToList();

            var isAuthorized = VerifyAuthorization.IsAuthorized(lstNodeids, Request.Headers, _logger, "ManageNews",
                                                  _coreServiceConfig.Url);

            if (!isAuthorized)
            {
                return Unauthorized();
            }

            // Links are removed before the entity, and both go in one save.
            foreach (var newsNodeRel in newsNodesForNewsId)
            {
                _newsContext.NewsNodes.Remove(newsNodeRel);
            }

            _newsContext.NewsEntities.Remove(news);
            await _newsContext.SaveChangesAsync();
            _logger.LogDebug("News with id  {id} deleted", id);

            return Ok(true);
        }
    }
}
