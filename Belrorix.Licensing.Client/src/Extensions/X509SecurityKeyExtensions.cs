/*
 * Extracts the RSA public modulus and exponent of a certificate key by exporting the public key to
 * its XML form and reading the two elements back out.
 */
using System;
using System.Security.Cryptography;
using System.Xml;
using Microsoft.IdentityModel.Tokens;

namespace Belrorix.Licensing.Client.Extensions
{
    internal static class X509SecurityKeyExtensions
    {
        public static RSAParameters GetParameters(this X509SecurityKey key)
        {
            // Passing false exports only the public parameters, so the returned RSAParameters
            // never carry private key material.
            var xmlString = key.PublicKey.ToXmlString(false);
            var document  = new XmlDocument();
            document.LoadXml(xmlString);
            var rsaKeyValue = document["RSAKeyValue"];
            var modulus     = rsaKeyValue?["Modulus"]?.InnerText;
            var exponent    = rsaKeyValue?["Exponent"]?.InnerText;

            // If either element is missing, this throws InvalidOperationException rather than
            // returning partial parameters.
            if (modulus == null || exponent == null)
            {
                throw new InvalidOperationException(
                    "X509SecurityKey xml string has no modulus or exponent");
            }

            return new RSAParameters
            {
                Modulus = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(modulus),
                Exponent = Microsoft.IdentityModel.Tokens.Base64UrlEncoder.DecodeBytes(exponent)
            };
        }

    }
}
