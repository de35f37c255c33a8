/*
 * Holds the reader definition document for the whole process, loaded lazily from an IInformation
 * source. Callers get the single object through Instance and call Initialize to set the source,
 * which also clears any cached definition. Reading ReaderDefinition then loads the definition on
 * first access, and RefreshAll forces a reload.
 */
using System;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.FileManagement;
using Garlario.At.Instrument.Common;

namespace Garlario.At.Measurement.Server
{
    ///<summary>
    /// Singletons should be sealed to prevent implementation inheritance.
    /// Source: http://msdn.microsoft.com/library/en-us/dnpatterns/html/ImpSingleton.asp 
    ///</summary>
    public sealed class ReaderDefinitions
    {
        /// <summary>
        /// Created on first access to Instance, under oPadlock.
        /// </summary>
        private static ReaderDefinitions oInstance = null;
        private static readonly object oPadlock = new object();

        /// <summary>
        /// Null until the first load, and also when a load produced nothing, in which case every
        /// ReaderDefinition access tries again.
        /// </summary>
        private GarlarioReaderDefinition m_oDefinitions;

        private IInformation m_oInfo;

        //-----------------------------
        private ReaderDefinitions()
        {
        }

        //-----------------------------
        public void Initialize(IInformation info)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            m_oInfo = info;
            // Clearing the cache makes the next ReaderDefinition access load from the new source.
            m_oDefinitions = null;
        }

        //---------------------------------
        /// <summary>
        /// Reads the definitions from the reader again.
        /// </summary>
        public void RefreshAll()
        {
            // Before Initialize this does nothing, so ReaderDefinition returns null.
            if (m_oInfo != null)
            {
                // The source's instrument definitions are invalidated before they are fetched
                // again.
                m_oInfo.InvalidateInstrumentDefinitions();
                GarlarioFile oFile = m_oInfo.GetInstrumentDefinitions();
                // Stays null when no file came back or its content is not a
                // GarlarioReaderDefinition.
                m_oDefinitions = (oFile != null) ? oFile.DocumentContent as GarlarioReaderDefinition : null;
            }
        }


        //-----------------------------
        public GarlarioReaderDefinition ReaderDefinition
        {
            get
            {
                // Read from the reader on first use after Initialize.
                if (m_oDefinitions == null)
                {
                    RefreshAll();
                }
                return m_oDefinitions;
            }
        }


        //-----------------------------
        public static ReaderDefinitions Instance
        {
            get
            {
                // Thread safe double locking
                // Singleton pattern: Instance checking and lock double checked
                // Source: http://msdn.microsoft.com/en-us/library/ms995257.aspx
                if (oInstance == null)
                {
                    lock (oPadlock)
                    {
                        // A thread that waited on the lock finds the instance made by the thread
                        // before it and does not create a second one.
                        if (oInstance == null)
                        {
                            oInstance = new ReaderDefinitions();
                        }
                    }
                }
                return oInstance;
            }
        }


    }
}
