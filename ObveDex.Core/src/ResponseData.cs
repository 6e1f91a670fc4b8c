/*
 * Pairs an untyped response payload with its HTTP status; EnsureSuccess throws unless the status
 * is exactly 200 OK, so a null status or 204 also throws.
 */
using System.Net;

namespace ObveDex.Core;

public class ResponseData
{
    public object Data { get; set; }
    public HttpStatusCode? ResultStatusCode { get; set; }

    public void EnsureSuccess()
    {
        if (ResultStatusCode != HttpStatusCode.OK)
        {
            throw new Exception($"Something went wrong with the request:{ResultStatusCode}");
        }
    }
}
