using System;
using System.Web.Script.Serialization;

namespace Tools
{
    public class PublicMethod
    {
        /// <summary>The JSON serializer that the answers and request bodies go through.</summary>
        public static readonly Jserialize _Jserialize = new Jserialize();
    }

    public class Jserialize : JavaScriptSerializer
    {
        /// <summary>
        /// A null type gives the plain object graph (a Dictionary&lt;string, object&gt; for a JSON
        /// object), as .NET Framework does; Mono's base method throws for it.
        /// </summary>
        public new object Deserialize(string input, Type targetType)
        {
            return targetType == null ? DeserializeObject(input) : base.Deserialize(input, targetType);
        }
    }
}
