using System;
using System.Collections.Generic;
using System.Xml;

namespace WD_SmartWare_Upgrader.XmlTools
{
    // *************************************************************************
    // * Usage -> IXmlContentHandler -> XmlContentReader
    // * 
    // * This class parses the elements of an xml file and returns all of the
    // *  element names and element attributes.
    // *  
    // * Usage:
    // *  1. call the constructor to create an XmlContentReader
    // *  2. call Read and pass it a class that inherits IXmlContentHandler
    // *  3. The MyReadBackHandler class inherits IXmlContentHandler. It must
    // *      have the following functions
    // *      HandleElementStart:  this is called at the start of each new xml
    // *          element.
    // *      HandleElementEnd: this is called at the end of each new xml
    // *          element.  All of the text between the start element tag and the
    // *          end element tag is passed in.
    // *      Inside of HandleElementStart inside of MyReadBackHandler, the handler
    // *      should determine which element name has been found.  If this element
    // *      requires another level of the xml file to be parsed, the handler
    // *      should create another IXmlContentHandler class and call
    // *          reader.PushHandler(newXmlHandler);
    // *      For example when HandleElementStart gets the element "CoreStreams", 
    // *      the handler should call reader.PushHandler(new CoreStreamsReadBackHandler);
    // *      which will then parse the CoreStreams element from the XML file.  Likewise the 
    // *      CoreStreamsReadBackHandler needs to have its own HandleElementStart and
    // *      HandleElementEnd functions, and should call PushHandler inside of
    // *      HandleElementStart for the Stream element like this.
    // *      reader.PushHandler(new MyStreamReadBackHandler);
    // *      
    // *      When HandleElementEnd is called it is time to
    // *      call reader.PopHandler(this) to stop reading the CoreStreams element
    // *      from the XML file.
    public class XmlContentReader
    {
        XmlTextReader _xmlReader;
        private string _pathName = "";

        #region API
        //---------------------------------------------------------------------
        public XmlContentReader(string pathName)
        {
            _pathName = pathName;
            // The file is opened here and closed when Read ends, normally or through an exception;
            // a construction without Read leaves it open.
            _xmlReader = new XmlTextReader(pathName);
            // A null resolver stops the reader from fetching external DTDs or entities referenced
            // by the file.
            _xmlReader.XmlResolver = null;
        }

        //---------------------------------------------------------------------
        public void Read(IXmlContentHandler handler)
        {
            // The caller's handler sits at the bottom of the stack and receives every element no
            // nested handler claims.
            PushHandler(handler);
            try
            {
                while (_xmlReader.Read())
                {
                    switch (_xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            ProcessElementStart();
                            break;
                        case XmlNodeType.Text:
                            ProcessElementText();
                            break;
                        case XmlNodeType.EndElement:
                            ProcessElementEnd();
                            break;
                        default:
                            break;
                    }
                }
            }
            finally
            {
                // Closed whether the input ends or a handler or malformed XML throws.
                _xmlReader.Close();
            }
        }
        public int LineNumber { get { return _xmlReader.LineNumber; } }
        public int LinePosition { get { return _xmlReader.LinePosition; } }

        #endregion
        #region Internal Data

        private Stack<IXmlContentHandler> _handlerStack = new Stack<IXmlContentHandler>();
        private Stack<string> _textStack = new Stack<string>();

        #endregion
        #region Internal Functions

        //---------------------------------------------------------------------
        private void ProcessElementStart()
        {
            string elementName = _xmlReader.LocalName;
            // IsEmptyElement must be read before the attribute loop, which moves the reader onto
            // the attributes.
            bool isEmpty = _xmlReader.IsEmptyElement;

            // Extract the attributes for the element
            XmlAttributes attributes = new XmlAttributes(_pathName, _xmlReader.LineNumber);
            for (int attributeIndex = 0; attributeIndex <
                _xmlReader.AttributeCount; attributeIndex++)
            {
                _xmlReader.MoveToAttribute(attributeIndex);
                // Add throws on a repeated name, but XmlTextReader already rejects duplicate
                // attributes as malformed XML.
                attributes.Add(_xmlReader.Name,
                    new XmlAttribute(_xmlReader.Name, _xmlReader.Value));
            }

            // pass the element name and attributes to the upper level handler
            IXmlContentHandler handler = _handlerStack.Peek();
            if (handler != null)
            {
                // Start names are lower-cased but end names are passed as written, so handlers
                // must not compare the two directly.
                handler.HandleElementStart(this, elementName.ToLower(), attributes);
            }

            if (isEmpty)
            {
                // Peeked again because the start handler may have pushed a new one; a self-closing
                // element then ends on that new handler.
                IXmlContentHandler endHandler = _handlerStack.Peek();
                if (endHandler != null)
                {
                    // A self-closing element gets no EndElement node, so its end is raised here
                    // with empty text and nothing is pushed on the text stack.
                    endHandler.HandleElementEnd(this, elementName, "");
                }

            }
            else
            {
                // create the string for the text that is inside of the element
                _textStack.Push("");
            }
        }

        //---------------------------------------------------------------------
        private void ProcessElementEnd()
        {
            // Text from nested elements is not included; each element only gets the Text nodes
            // directly inside it.
            string elementText = _textStack.Pop();
            IXmlContentHandler handler = _handlerStack.Peek();
            if (handler != null)
            {

                handler.HandleElementEnd(this, _xmlReader.LocalName, elementText);
            }
        }

        //---------------------------------------------------------------------
        private void ProcessElementText()
        {
            string text = _textStack.Pop();
            // Several Text nodes, split by comments or child elements, are concatenated, e.g. "ab"
            // then "cd" gives "abcd".
            text += _xmlReader.Value;
            _textStack.Push(text);
        }

        #endregion

        #region Handler Stack Functions
        //---------------------------------------------------------------------
        public void PushHandler(IXmlContentHandler handler)
        {
            _handlerStack.Push(handler);
        }

        //---------------------------------------------------------------------
        public void PopHandler(IXmlContentHandler handler)
        {
            // The argument is ignored; whatever handler is on top is removed, so pops must mirror
            // pushes exactly.
            _handlerStack.Pop();
        }
        #endregion

    }
}
