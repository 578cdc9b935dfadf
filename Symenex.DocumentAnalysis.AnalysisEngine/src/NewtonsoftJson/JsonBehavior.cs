using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace Symenex.DocumentAnalysis.AnalysisEngine.NewtonsoftJson
{
    /// <summary>
    /// WebHttpBehavior whose request and reply bodies are (de)serialized with Newtonsoft.Json, the
    /// serializer the clients use. Operations without a body parameter, or taking or returning a
    /// Stream or nothing, keep the base formatters.
    /// </summary>
    public class JsonBehavior : WebHttpBehavior
    {
        public override void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            // Every body reaches the formatters unparsed: Mono's encoder parses a JSON or XML body as it
            // receives it, where an empty or malformed one throws outside any handler and ends the process.
            var binding = endpoint.Binding as WebHttpBinding;
            if (binding != null) binding.ContentTypeMapper = new RawContentTypeMapper();
            base.AddBindingParameters(endpoint, bindingParameters);
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Ahead of the base handler, which still answers an unknown address with 404.
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new JsonErrorHandler());
            base.AddServerErrorHandlers(endpoint, endpointDispatcher);
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            var parts = operationDescription.Messages[0].Body.Parts;
            if (parts.Count == 1 && parts[0].Type != typeof(Stream))
            {
                return new JsonDispatchFormatter(operationDescription);
            }
            return base.GetRequestDispatchFormatter(operationDescription, endpoint);
        }

        protected override IDispatchMessageFormatter GetReplyDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            if (operationDescription.Messages.Count > 1)
            {
                var returnType = operationDescription.Messages[1].Body.ReturnValue?.Type;
                if (returnType != null && returnType != typeof(void) && returnType != typeof(Stream))
                {
                    return new JsonDispatchFormatter(operationDescription);
                }
            }
            return base.GetReplyDispatchFormatter(operationDescription, endpoint);
        }
    }

    public class RawContentTypeMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType) => WebContentFormat.Raw;
    }

    /// <summary>
    /// Answers an error of a request or an operation as JSON with an error status. Mono's own fault
    /// message cannot be written on a web endpoint, and the failed write ends the process.
    /// </summary>
    public class JsonErrorHandler : IErrorHandler
    {
        public bool HandleError(Exception error) => false;

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { error.Message }));
            fault = Message.CreateMessage(version, null, JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            var http = new HttpResponseMessageProperty { StatusCode = error is JsonException ? HttpStatusCode.BadRequest : HttpStatusCode.InternalServerError };
            http.Headers[HttpResponseHeader.ContentType] = "application/json; charset=utf-8";
            fault.Properties[HttpResponseMessageProperty.Name] = http;
        }
    }

    /// <summary>
    /// Reads the single body parameter from a raw or JSON-mapped body, and writes the result as raw
    /// JSON bytes through RawBodyWriter.
    /// </summary>
    public class JsonDispatchFormatter : IDispatchMessageFormatter
    {
        private readonly OperationDescription _operation;

        public JsonDispatchFormatter(OperationDescription operation)
        {
            _operation = operation;
        }

        public void DeserializeRequest(Message message, object[] parameters)
        {
            object bodyFormat;
            message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out bodyFormat);
            string json;
            using (var reader = message.GetReaderAtBodyContents())
            {
                if ((bodyFormat as WebBodyFormatMessageProperty)?.Format == WebContentFormat.Raw)
                {
                    if (reader.IsStartElement("Binary"))
                    {
                        reader.ReadStartElement("Binary");
                        json = Encoding.UTF8.GetString(reader.ReadContentAsBase64());
                    }
                    else
                    {
                        // Mono's raw message hands its body bytes only to the encoder it came through.
                        using (var stream = new MemoryStream())
                        {
                            message.Properties.Encoder.WriteMessage(message, stream);
                            json = Encoding.UTF8.GetString(stream.ToArray());
                        }
                    }
                }
                else
                {
                    // A JSON body arrives as the JSON-to-XML mapping; written back out it is the text sent.
                    using (var stream = new MemoryStream())
                    {
                        using (var writer = JsonReaderWriterFactory.CreateJsonWriter(stream, Encoding.UTF8, false))
                        {
                            writer.WriteNode(reader, false);
                        }
                        json = Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
            }
            parameters[0] = JsonConvert.DeserializeObject(json, _operation.Messages[0].Body.Parts[0].Type);
        }

        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            // Handed on as the JSON-to-XML mapping of the text, which the web encoder writes back as
            // that JSON on .NET and Mono alike (Mono's encoder writes a raw body only from its own messages).
            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
            var reply = Message.CreateMessage(messageVersion, _operation.Messages[1].Action, JsonReaderWriterFactory.CreateJsonReader(body, XmlDictionaryReaderQuotas.Max));
            reply.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            var outgoing = WebOperationContext.Current?.OutgoingResponse;
            if (outgoing != null)
            {
                outgoing.ContentType = "application/json; charset=utf-8";
                // .NET copies the outgoing response onto the reply itself; Mono does so only in its own
                // formatters, so status and content type are carried on the reply made here too.
                var http = new HttpResponseMessageProperty();
                if (outgoing.StatusCode != 0) http.StatusCode = outgoing.StatusCode;
                if (outgoing.StatusDescription != null) http.StatusDescription = outgoing.StatusDescription;
                http.Headers[HttpResponseHeader.ContentType] = outgoing.ContentType;
                reply.Properties[HttpResponseMessageProperty.Name] = http;
            }
            return reply;
        }
    }
}
