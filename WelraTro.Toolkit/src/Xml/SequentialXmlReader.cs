/*
 * Reads a large XML document forward-only and turns repeated item elements into XElement objects
 * one at a time, so the whole document is never loaded at once. Each constructor moves the single
 * shared XmlReader to the first rootName element below the start, or throws. Every later call
 * continues from wherever the previous call left the reader, so calls must follow document order.
 * The element-returning methods are lazy iterators: the reader only advances as the caller
 * enumerates, and stopping early leaves it partway through the items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace WelraTro.Toolkit.Xml
{
    // for large xml docs wich must be parsed sequentially
    public class SequentialXmlReader : IDisposable
    {
        private readonly StringReader _stringReader;
        private readonly XmlReader _reader;

        /// <summary>
        /// If rootName never appears, ReadToDescendant has already consumed the input and a plain
        /// Exception is thrown.
        /// </summary>
        public SequentialXmlReader(string xmlString, string rootName)
        {
            _stringReader = new StringReader(xmlString);
            _reader = XmlReader.Create(_stringReader);
            if (!_reader.ReadToDescendant(rootName))
            {
                throw new Exception(rootName + " was not found in result.");
            }
        }

        /// <summary>
        /// This reader is created without settings, so disposing it leaves the caller's stream open
        /// (CloseInput defaults to false).
        /// </summary>
        public SequentialXmlReader(Stream xmlStream, string rootName)
        {
            _reader = XmlReader.Create(xmlStream);
            if (!_reader.ReadToDescendant(rootName))
            {
                throw new Exception(rootName + " was not found in result.");
            }
        }

        /// <summary>
        /// Example: selector "Status" with value "Open" yields items whose first Status element
        /// reads "Open". A null selector yields every item. A selector that matches nothing
        /// compares null, so those items pass only when value is also null.
        /// </summary>
        public IEnumerable<XElement> GetElements(string itemName, string selector = null, string value = null)
        {
            return GetElements(itemName, el => selector == null || el?.XPathSelectElement(selector)?.Value == value);
        }

        public IEnumerable<XElement> GetElements(string itemName, Func<XElement, bool> checkFct)
        {
            if (!_reader.ReadToDescendant(itemName))
            {
                yield break;
            }

            do
            {
                // NodeType None means the end of the input has been reached.
                if (_reader.NodeType == XmlNodeType.None) break;
                // ReadOuterXml consumes the whole item and leaves the reader on the node after it.
                // That is why the loop condition first tries IsStartElement for an immediately
                // following item, and only then searches further with ReadToNextSibling.
                using (var xml = new StringReader(_reader.ReadOuterXml()))
                {
                    var el = XDocument.Load(xml).Root;
                    if (checkFct(el))
                    {
                        yield return el;
                    }
                }
            } while (_reader.IsStartElement(itemName) || _reader.ReadToNextSibling(itemName));
        }

        public IEnumerable<XElement> GetElements(string itemName, Func<Func<string, string>, bool> checkAttributeFct)
        {
            if (!_reader.ReadToDescendant(itemName))
            {
                yield break;
            }

            do
            {
                if (_reader.NodeType == XmlNodeType.None) break;
                // The check reads attributes of the current start tag through GetAttribute before
                // anything is parsed, for example get => get("type") == "A". Items that fail the
                // check are never built into an XElement.
                if (checkAttributeFct(_reader.GetAttribute))
                {
                    using (var xml = new StringReader(_reader.ReadOuterXml()))
                    {
                        var el = XDocument.Load(xml).Root;
                        yield return el;
                    }
                }
                else
                {
                    _reader.ReadToNextSibling(itemName);
                }
            } while (_reader.IsStartElement(itemName) || _reader.ReadToNextSibling(itemName));
        }

        public string GetContent(string itemName)
        {
            _reader.ReadToDescendant(itemName);
            return _reader.ReadString();
        }

        //!!! ONLY WORKS FOR ONE ITEM PER FILE !!!
        public void GetChunks(string itemName, Action<char[], int> writeChunk, int bufferSize = 1024)
        {
            _reader.ReadToDescendant(itemName);

            _reader.ReadStartElement();
            var buffer = new char[bufferSize];
            int read;
            // Example: bufferSize 1024 and 2500 characters of text give callbacks with counts
            // 1024, 1024 and 452. The same buffer is reused each time, so writeChunk must consume
            // it before returning.
            while ((read = _reader.ReadValueChunk(buffer, 0, bufferSize)) > 0)
            {
                writeChunk(buffer, read);
            }
        }

        /// <summary>
        /// _stringReader is only set by the string constructor, hence the null check.
        /// </summary>
        public void Dispose()
        {
            _reader.Dispose();
            _stringReader?.Dispose();
        }
    }
}
