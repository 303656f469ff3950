using System;

namespace IXRIRIO.HTTPUtils.Exceptions
{ // IXRIRIO.HTTPUtils.Exceptions

  /// <summary>
  /// Handles special HTTP exceptions
  /// </summary>
  public class CHTTPException : System.Exception
  { // IXRIRIO.HTTPUtils.Exceptions.CHTTPException

    /// <summary>
    /// HTTP error codes handled by the exception
    /// </summary>
    public enum ErrorCodes
    { // IXRIRIO.HTTPUtils.Exceptions.CHTTPException.ErrorCodes
      /// <summary>
      /// Signifies 400 HTTP error
      /// </summary>
      BadRequest400 = 400,
      /// <summary>
      /// Signifies 401 HTTP error
      /// </summary>
      Unauthorized401 = 401,
      /// <summary>
      /// Signifies 403 HTTP error
      /// </summary>
      Forbidden403 = 403,
      /// <summary>
      /// Signifies 404 HTTP error
      /// </summary>
      NotFound404 = 404,
      /// <summary>
      /// Signifies 405 HTTP error
      /// </summary>
      MethodNotAllowed405 = 405,
      /// <summary>
      /// Signifies 406 HTTP error
      /// </summary>
      NotAcceptable406 = 406,
      /// <summary>
      /// Signifies 408 HTTP error
      /// </summary>
      RequestTimeout408 = 408,
      /// <summary>
      /// Signifies 500 HTTP error
      /// </summary>
      InternalServerError500 = 500,
      /// <summary>
      /// Signifies 501 HTTP error
      /// </summary>
      NotImplemented501 = 501,
      /// <summary>
      /// Signifies 503 HTTP error
      /// </summary>
      ServiceUnavailable503 = 503,
      /// <summary>
      /// Signifies 505 HTTP error
      /// </summary>
      HTTPVersionNotSupported505 = 505
    }; // IXRIRIO.HTTPUtils.Exceptions.CHTTPException.ErrorCodes

    /// <summary>
    /// HTTP error code
    /// </summary>
    ErrorCodes
      m_ErrorCode;

    /// <summary>
    /// Exception message
    /// </summary>
    protected string
      m_strErrorMessage;

    /// <summary>
    /// Constructor takes as input the type of the error
    /// </summary>
    public CHTTPException(
      ErrorCodes a_ErrorCode
      )
    {
      // The code is stored before the switch because both the default body text and the status
      // line sent later are derived from it.
      m_ErrorCode = a_ErrorCode;
      switch (m_ErrorCode)
      {
        // The texts below are complete HTML documents sent unchanged as the response body. Their
        // character count becomes the content length, for example 62 for the 404 text.
        case ErrorCodes.NotFound404:
          m_strErrorMessage = "<HTML><TITLE>Error</TITLE><H1>404 File not found.</H1></HTML>";
          break;
        case ErrorCodes.NotImplemented501:
          m_strErrorMessage = "<HTML><TITLE>Error</TITLE><H1>501 A Requested feature is not implemented.</H1></HTML>";
          break;
        case ErrorCodes.Unauthorized401:
          m_strErrorMessage = "<HTML><TITLE>Error</TITLE><H1>401 Access to this resource has been denied.</H1></HTML>";
          break;
        // Only 404, 501 and 401 get a written sentence; every other code gets the generated
        // heading below.
        default:
          // Codes without their own text use the enum member name as the heading, so
          // NotAcceptable406 shows "NotAcceptable406". A value cast from an int outside the enum
          // shows as its number, for example "418".
          m_strErrorMessage = "<HTML><TITLE>Error</TITLE><H1>" + a_ErrorCode.ToString () + "</H1></HTML>";
          break;
      } // switch

    } // CHTTPException.CHTTPException (ErrorCode)

    /// <summary>
    /// Constructor takes as input the type of the error, and a string 
    /// as the exception message
    /// </summary>
    public CHTTPException(
      ErrorCodes a_ErrorCode,
      string     a_strErrorMessage
      )
    {
      // The message is stored as given and is later sent as the HTML body of the response. A null
      // message would make sendYourSelf throw when it reads its length.
      m_ErrorCode= a_ErrorCode;
      m_strErrorMessage=
        a_strErrorMessage;
    } // CHTTPException.CHTTPException

    /// <summary>
    /// Error code corresponding to the exception
    /// </summary>
    public ErrorCodes errorCode
    {
      // This property is read-only; the code is fixed once the exception is constructed.
      get
      {
        return (m_ErrorCode);
      } // get
    } // CHTTPException::errorCode

    /// <summary>
    /// Returns an integer corresponding to the error code
    /// </summary>
    public int errorCodeNr
    {
      get
      {
        // This gives the numeric status written into the response line, for example 404 for
        // NotFound404, because each enum value equals its status code.
        return ((int) m_ErrorCode);
      } // get
    } // CHTTPException::errorCodeNr

    /// <summary>
    /// This methods sends an appropriate HTTP error code and the 
    /// headers corresponding to it
    /// </summary>
    public virtual void sendYourSelf(
      bool a_bHTTP1_1,
      System.IO.StreamWriter a_StreamWriter
      )
    { // CHTTPException.sendYourSelf
      // create a builder to be used to send the error response
      CHTTPServerAnswerBuilder HTTPErrorResponseBuilder = new CHTTPServerAnswerBuilder ();
      // set the content lengthe for the response to the length of the error message
      HTTPErrorResponseBuilder.contentLength = m_strErrorMessage.Length;
      // set the response type
      HTTPErrorResponseBuilder.HTTP1_1 = a_bHTTP1_1;
      // if HTTP/1.1 then close the connection
      if (a_bHTTP1_1)
      {
        // Connection: close is set only for HTTP/1.1, which keeps connections open unless told
        // otherwise; for HTTP/1.0 no connection header is set here.
        HTTPErrorResponseBuilder.connection = CHTTPUtils.Connection.close;
      } // if
      // set the return type of the content
      HTTPErrorResponseBuilder.mineType = "text/html";
      // set the HTTP error code
      HTTPErrorResponseBuilder.code = (int) m_ErrorCode;
      // based on the error code set the appropriate string describing the error
      switch (m_ErrorCode)
      { // switch

        // construct the appropriate HTTP response by  using the builder
        // to fill in the appropriate headers
        case ErrorCodes.BadRequest400:
          // The reason text depends only on the stored code and is independent of the body
          // message, so a custom message still gets the standard reason text.
          HTTPErrorResponseBuilder.codeReason = "Bad Request.";
          break;

        case ErrorCodes.Forbidden403:
          HTTPErrorResponseBuilder.codeReason = "Forbidden.";
          break;

        case ErrorCodes.HTTPVersionNotSupported505:
          HTTPErrorResponseBuilder.codeReason = "HTTP Version not supported.";
          break;

        case ErrorCodes.InternalServerError500:
          HTTPErrorResponseBuilder.codeReason = "Internal server error.";
          break;

        case ErrorCodes.MethodNotAllowed405:
          HTTPErrorResponseBuilder.codeReason = "Method not allowed.";
          break;

        case ErrorCodes.NotAcceptable406:
          HTTPErrorResponseBuilder.codeReason = "Not acceptable.";
          break;

        case ErrorCodes.NotFound404:
          HTTPErrorResponseBuilder.codeReason = "Not found.";
          break;

        case ErrorCodes.NotImplemented501:
          HTTPErrorResponseBuilder.codeReason = "Not implemented.";
          break;

        case ErrorCodes.RequestTimeout408:
          HTTPErrorResponseBuilder.codeReason = "Request timeout.";
          break;

        case ErrorCodes.ServiceUnavailable503:
          HTTPErrorResponseBuilder.codeReason = "Service unavailable.";
          break;
        // Unauthorized401, and any cast value not listed above, fall through here and leave
        // codeReason unset, so the reason text comes from whatever the builder uses when none is
        // assigned.
        default: 
          break;
      } // switch

      // get the answer header strings
      foreach(string strHeader in HTTPErrorResponseBuilder.generate())
      { // for each header in answer
        // write the answer header
        a_StreamWriter.Write (strHeader);
        // add ending carriage return and line feed
        a_StreamWriter.Write ("\r\n");
      } // for each header in answer

      // write the separator line between header and data
      a_StreamWriter.Write ("\r\n");

      // write the data with the error message
      a_StreamWriter.Write (m_strErrorMessage);
    } // CHTTPException.sendYourSelf

  } // IXRIRIO.HTTPUtils.Exceptions.CHTTPException

} // IXRIRIO.HTTPUtils.Exceptions
