using System.Collections.Generic;

namespace Garlario.At.Communication.Port
{
    /// <summary>
    /// The == and != operators compare the ping bytes by content, so two separately built arrays
    /// with the same bytes count as the same ping.
    /// </summary>
    public struct PingData
    {
        /// <summary>
        /// Timeout takes no part in the == comparison, so pings with equal bytes but different
        /// timeouts are grouped under one item.
        /// </summary>
        public int Timeout;
        public byte[] bytes;
        public static bool operator ==(PingData objA, PingData objB)
        {
            return Garlario.At.Common.Arrays.Generic.Utils<byte>.Compare(objA.bytes, objB.bytes) == 0;
        }
        public static bool operator !=(PingData objA, PingData objB)
        {
            return !(Garlario.At.Common.Arrays.Generic.Utils<byte>.Compare(objA.bytes, objB.bytes) == 0);
        }
        public override int GetHashCode()
        {
            return bytes.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            PingData pd = (PingData)obj;
            return bytes == pd.bytes;
        }
    };

    /// <summary>
    /// Groups the instruments that are detected with the same ping bytes, so the ping only needs to
    /// be sent once for all of them.
    /// </summary>
    public class PingDetectionItem
    {
        private PingData m_PingSymbole;
        private List<IPingDetectionValidator> m_Instruments = new List<IPingDetectionValidator>();
        /// <summary> Create PingDetectionItem item. Each PingDetectionItem contains a 
        ///           ping symbole and a list of instruments, which uses this symbole.
        /// </summary>
        ///	<param name="ping">The ping symbole.</param>
        ///	<param name="instrument">The instrument to be added to this ping symole.</param>
        public PingDetectionItem(PingData ping, IPingDetectionValidator instrument)
        {
            m_PingSymbole = ping;
            m_Instruments.Add(instrument);
        }
        /// <summary> the ping symnbole for this item.
        /// </summary>
        public PingData PingSymbole
        {
            get
            {
                return m_PingSymbole;
            }
        }

        /// <summary> Get the list of instruments, which are using the same ping symbol for detection.
        /// </summary>
        public List<IPingDetectionValidator> AttachedInstruments
        {
            get
            {
                return m_Instruments;
            }
        }

        /// <summary>
        /// There is no duplicate check, so attaching the same instrument twice lists it twice.
        /// </summary>
        public void AttachValidator(IPingDetectionValidator instrument)
        {
            m_Instruments.Add(instrument);
        }

        /// <summary>  Get the validators, which are attached to this item.
        /// </summary>
        public List<IPingDetectionValidator> Validators
        {
            // This returns the same list object as AttachedInstruments, so a change made through
            // either property shows in both.
            get
            {
                return m_Instruments;
            }
        }
    }

    /// <summary>  Implements an array which contains PingDetectionItems.
    /// </summary>
    public class PingDetectionItemList : List<PingDetectionItem>
    {
        /// <summary> the method adds or updates a PingItem with a new instrument.
        /// </summary>
        ///	<param name="newPing">The ping to be added.</param>
        ///	<param name="instrument">The instrument, which uses the ping for detection.</param>
        public void Add(PingData newPing, IPingDetectionValidator instrument)
        {
            // Linear search by byte content. On a match, the existing item keeps its own Timeout
            // and the Timeout of newPing is dropped.
            foreach (PingDetectionItem pdi in this)
            {
                if (pdi.PingSymbole == newPing)
                {
                    pdi.AttachValidator(instrument);
                    return; // new instrument added to ping item
                }
            }
            // create a new ping item
            Add(new PingDetectionItem(newPing, instrument));
        }
    }
}
