/*
 * Holds the outcome of an HTTP call: an untyped payload, cookies, a status code and an error
 * message. Each is a plain settable property with no validation.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Collections.Generic;

namespace RensaNia.Models
{
    public class ResponseData
    {
        private Object data = null;
        private List<Cookie> cookies =  null;
        /// <summary>
        /// The status defaults to 500 until a caller sets it, so an untouched instance reads as a
        /// server failure. Cookies stay null, not empty, until assigned.
        /// </summary>
        private HttpStatusCode status = HttpStatusCode.InternalServerError;
        private String errorMessage = "";

        public ResponseData()
        {
        }

        public HttpStatusCode StatusCode
        {
            get { return status; }
            set { status = value; }
        }

        public Object Data
        {
            get { return data; }
            set { data = value; }
        }

        public String ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        public List<Cookie> Cookies
        {
            get { return cookies; }
            set {cookies = value;}
        }

    }
}
