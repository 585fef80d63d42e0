/*
 * Holds one HTTP call result: a status code, an untyped payload, an error text and a file name,
 * each behind a plain get/set property with no checks.
 */
using System.Net;

namespace BribeRa.Models
{
  public class ResponseData
  {
    public ResponseData()
    {
    }
    object data;
    /// <summary>
    /// Defaults to InternalServerError, so a response whose status is never set reads as a server
    /// failure, not success.
    /// </summary>
    HttpStatusCode status = HttpStatusCode.InternalServerError;
    /// <summary>
    /// These start as empty strings rather than null, but the setters still accept null.
    /// </summary>
    string errorMessage = "";
    string fileName = "";

    public HttpStatusCode StatusCode
    {
      get
      {
        return status;
      }
      set
      {
        status = value;
      }
    }

    public object Data
    {
      get
      {
        return data;
      }
      set
      {
        data = value;
      }
    }

    public string ErrorMessage
    {
      get
      {
        return errorMessage;
      }
      set
      {
        errorMessage = value;
      }
    }

    public string FileName
    {
      get
      {
        return fileName;
      }
      set
      {
        fileName = value;
      }
    }
  }
}
