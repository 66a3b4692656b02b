/*
 * Provides System.Xml helpers that take the first element, or its text, matching a tag name
 * anywhere below a root, plus parsing of a string into an XmlDocument. Both lookups return null
 * when nothing matches, and the parser returns null on failure instead of throwing.
 */
using System;
using System.Linq;
using System.Xml;

namespace DraroLio.zalbenix.util
{
    class XmlUtil
    {
        /**
		 * 获取Xml文档节点
		 * @param root XML文件节点
		 * @param tagName 根据标签名字获取节点
		 * @return XML文档节点
		 */
        public static XmlElement GetElement(XmlElement root, string tagName)
        {
            XmlNodeList nodeList = root.GetElementsByTagName(tagName);
            if (nodeList == null || nodeList.Count <= 0)
            {
                return null;
            }
            // The first match is taken in document order, even when deeper elements share the tag
            // name.
            return (XmlElement)nodeList.Item(0);
        }

        /**
		 * 获取Xml标签内文本
		 * @param root XML文件节点
		 * @param tagName 根据标签名字获取节点
		 * @return Xml标签内文本
		 */
        public static string GetElementText(XmlElement root, string tagName)
        {
            XmlNodeList nodeList = root.GetElementsByTagName(tagName);
            if (nodeList == null || nodeList.Count <= 0)
            {
                return null;
            }
            // InnerText joins all text inside the element, including nested children. An empty
            // element gives "" rather than null.
            return nodeList.Item(0).InnerText;
        }

        /**
		 * 字符串转换为Xml文档
		 * @param xmlStr 待转换的字符串
		 * @return Xml文档，字符串不是合法XML时为null
		 */
        public static XmlDocument ParseStringToXML(string xmlStr)
        {
            XmlDocument xmlDocument = null;
            try
            {
                xmlDocument = new XmlDocument();
                // With no resolver, loading fetches no external resources such as DTDs or external
                // entities.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlStr);
            }
            catch (Exception)
            {
                // Malformed input is reported as null, so callers check for null instead of
                // catching exceptions.
                xmlDocument = null;
            }
            return xmlDocument;
        }
    }
}
