/*
 * Wires the JsonBehavior into WCF configuration and sends every content type containing "json" to
 * the JSON formatter. It also writes a byte array as a raw Binary message body.
 */
using System;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace Symenex.DocumentAnalysis.AnalysisEngine.NewtonsoftJson
{
    public class JsonBehaviorExtension : BehaviorExtensionElement
    {
        public override Type BehaviorType => typeof(JsonBehavior);

        protected override object CreateBehavior()
        {
            return new JsonBehavior();
        }
    }

    public class JsonContentTypeMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            // For example, "application/json; charset=utf-8" yields Json, while "text/xml" yields
            // Default and leaves the choice to WCF.
            if (contentType.ToLower().Contains("json"))
                return WebContentFormat.Json;
            else
                return WebContentFormat.Default;
        }
    }

    public class RawBodyWriter : BodyWriter
    {
        byte[] content;

        /// <summary>
        /// Passing true marks the body as buffered, so it can be written more than once.
        /// </summary>
        public RawBodyWriter(byte[] content) : base(true)
        {
            this.content = content;
        }

        protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
        {
            // A Binary element holding base64 content is the body shape that WCF's raw message
            // format writes out as plain bytes.
            writer.WriteStartElement("Binary");
            writer.WriteBase64(content, 0, content.Length);
            writer.WriteEndElement();
        }
    }
}
