/*
 * Extends the password body with dataflow ids and an optional user id.
 */
using System.Collections.Generic;

namespace Databrowser.API.INF.Domain.External {

  public class ExternalData : ExternalAuthorization {

    public List<string> DataflowIds { get; set; }

    public int? UserId { get; set; }
  }
}
