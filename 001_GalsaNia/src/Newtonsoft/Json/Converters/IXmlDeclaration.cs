/*
 * Wraps an XML declaration node whose version is read-only while encoding and standalone can be
 * set.
 */
using System;

namespace Newtonsoft.Json.Converters {
  internal interface IXmlDeclaration : IXmlNode
  {
    string Version { get; }

    string Encoding { get; set; }

    string Standalone { get; set; }
  }
}
