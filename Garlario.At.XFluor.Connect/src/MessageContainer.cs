/*
 * Holds an ordered in-memory list of message strings that can be filled one by one or from an XML
 * file, written back to XML, and replayed into a queue. LoadMessages reads every child node of the
 * file's root element as one message, and SaveMessages writes each message as a Message element
 * under a MessageContainer root. A saved file can therefore be loaded again. Loading replaces the
 * list, while AddMessage appends to it.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;
using System.Collections;
using System.Threading;

namespace Garlario.At.XFluor.Connect
{
    public class MessageContainer
    {
        public const String m_sTagRootElement = "MessageContainer";

        public const string m_sTagMessage = "Message";

        /// <summary>
        /// 100 is only the starting capacity; the list grows past it.
        /// </summary>
        private List<String> m_oMessageList = new List<String>( 100 );

        public void AddMessage( String sMessage )
        {
            m_oMessageList.Add( sMessage );
        }

        public void ClearMessages()
        {
            m_oMessageList.Clear();
        }

        public void PlayBackMessages( Queue oQueue )
        {
            foreach ( String oMessage in m_oMessageList )
            {
                oQueue.Enqueue( oMessage );
                // Each enqueue pauses the calling thread for 10 ms, so replaying 50 messages
                // blocks for about half a second.
                Thread.Sleep( 10 );
            }
        }

        public void LoadMessages( String sFile )
        {
            if ( String.IsNullOrEmpty( sFile ) )
            {
                throw new ArgumentNullException( "File must not be empty" );
            }

            if ( !File.Exists( sFile ) )
            {
                throw new FileNotFoundException( sFile );
            }           

            // The list is cleared before parsing, so a file that fails to load leaves it empty.
            m_oMessageList.Clear();

            // Opens file containing preprogrammed message
            XmlDocument oXmlDoc = new XmlDocument();
            // With no resolver, external references such as DTDs are not fetched.
            oXmlDoc.XmlResolver = null;
            oXmlDoc.Load(sFile);

            XmlElement oXmlRoot = oXmlDoc.DocumentElement;
            XmlNodeList oXmlNodeList = oXmlRoot.ChildNodes;
            foreach ( XmlNode oXmlNode in oXmlNodeList )
            {
                // Child element names are not checked; only each node's inner markup is kept,
                // without its own tags.
                m_oMessageList.Add( oXmlNode.InnerXml );
            }
        }

        public void SaveMessages(string sFile)
        {
            if ( String.IsNullOrEmpty( sFile ) )
            {
                throw new ArgumentNullException( "File must not be empty" );
            }
            

            String sDirectory = Path.GetDirectoryName( sFile );
            // A bare file name yields an empty directory and skips the check, saving relative to
            // the current directory.
            if ( !String.IsNullOrEmpty( sDirectory ) && !Directory.Exists( sDirectory ) )
            {
                throw new FileNotFoundException( "Directory " + sDirectory + " does not exist" );
            }

            XmlDocument oXmlDoc = new XmlDocument();
            XmlDeclaration oXmlDeclaration = oXmlDoc.CreateXmlDeclaration( "1.0", "UTF-8", String.Empty );
            oXmlDoc.AppendChild( oXmlDeclaration );

            XmlElement oXmlRoot = oXmlDoc.CreateElement( MessageContainer.m_sTagRootElement );
            oXmlDoc.AppendChild( oXmlRoot );

            XmlElement oXmlNode;
            foreach ( String sMessage in m_oMessageList )
            {
                oXmlNode = oXmlDoc.CreateElement( MessageContainer.m_sTagMessage );
                // The message is parsed as an XML fragment, so it must be well-formed markup or
                // escaped text.
                oXmlNode.InnerXml = sMessage;
                oXmlRoot.AppendChild( oXmlNode );
            }
            oXmlDoc.Save( sFile );
        }
    }
}
