// Stand-in for the Application Framework web service (the real one can't be had): the documents' download
// and preview addresses (HTTP GET) and the block-blob upload address that CloudBlockBlob PUTs to.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;

namespace ApplicationFrameworkService
{
    public class BlobListener
    {
        const string DocumentsPath = "/documents/";

        readonly HttpListener _listener = new HttpListener();
        readonly DocumentStore _documents;

        public BlobListener(DocumentStore documents, string baseUrl)
        {
            _documents = documents;
            _listener.Prefixes.Add(baseUrl + DocumentsPath);
            _listener.Prefixes.Add(baseUrl + documents.UploadPathPrefix);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        void Listen()
        {
            while (_listener.IsListening)
            {
                var context = _listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                var path = request.Url.AbsolutePath;
                if (request.HttpMethod == "GET" && path.StartsWith(DocumentsPath, StringComparison.Ordinal))
                {
                    var content = _documents.Read(path.Substring(DocumentsPath.Length));
                    if (content == null)
                    {
                        response.StatusCode = 404;
                    }
                    else
                    {
                        response.ContentType = path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? "application/pdf" : "application/octet-stream";
                        response.ContentLength64 = content.Length;
                        response.OutputStream.Write(content, 0, content.Length);
                    }
                }
                else if (request.HttpMethod == "PUT" && path.StartsWith(_documents.UploadPathPrefix, StringComparison.Ordinal))
                {
                    PutBlob(request, response, path.Substring(_documents.UploadPathPrefix.Length));
                }
                else
                {
                    // Any other request, HEAD or DELETE included, gets 405 here, though the blob
                    // service supports both of those methods on blobs.
                    response.StatusCode = 405;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }
            response.Close();
        }

        /// <summary>
        /// Accepts a whole block blob in one PUT, only at an address handed out by BeginUploadTemplateDocument,
        /// and answers as the blob service does (201 with ETag, Last-Modified and the content's MD5).
        /// </summary>
        void PutBlob(HttpListenerRequest request, HttpListenerResponse response, string blobName)
        {
            // Only block blobs are accepted here, while the blob service also creates page and
            // append blobs from a PUT with those types.
            if (request.Headers["x-ms-blob-type"] != "BlockBlob")
            {
                response.StatusCode = 400;
                return;
            }
            // A name not reserved by BeginUpload gets 404 here, where the blob service would
            // create a blob at that name. No Authorization header or signature is checked in this
            // stub, although the blob service rejects unsigned requests.
            if (!_documents.IsPendingUpload(blobName))
            {
                response.StatusCode = 404;
                return;
            }
            byte[] content;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                content = memory.ToArray();
            }
            string md5;
            using (var hash = MD5.Create())
            {
                md5 = Convert.ToBase64String(hash.ComputeHash(content));
            }
            var sentMd5 = request.Headers["Content-MD5"];
            if (sentMd5 != null && sentMd5 != md5)
            {
                response.StatusCode = 400;
                return;
            }
            _documents.StoreUploadedBlob(blobName, content);
            response.StatusCode = 201;
            response.Headers["ETag"] = "\"0x" + DateTime.UtcNow.Ticks.ToString("X") + "\"";
            response.Headers["Last-Modified"] = DateTime.UtcNow.ToString("R");
            response.Headers["Content-MD5"] = md5;
            response.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
            response.Headers["x-ms-version"] = request.Headers["x-ms-version"] ?? "2018-03-28";
            response.Headers["x-ms-request-server-encrypted"] = "false";
        }
    }
}
