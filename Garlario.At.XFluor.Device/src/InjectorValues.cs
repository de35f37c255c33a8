/*
 * Holds one injector's settings: whether it is used, volume, speed, refill speed and refill volume
 * with a range for each, a channel string and an injection mode. Every property setter brackets
 * its assignment with the parent's BeforeChangeValue and ChangedValue calls when a parent is set,
 * so the owning InjectionBaseData sees each edit. The constructors write fields directly or run
 * before a parent is stored, so building an instance never triggers those notifications.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace Garlario.At.XFluor.Device {
    public class InjectorValues
    {
        /// <summary>
        /// Field initializers run first (volume 100, speed 200, refill speed 100, refill volume
        /// 500). This body then replaces volume, speed and refill speed with 150, leaving refill
        /// volume at 500. No parent is set.
        /// </summary>
        public InjectorValues()
        {
            m_bUsed = false;
            m_oVolume = new Garlario.At.Common.GarlarioDecimal(150);
            m_oSpeed = new Garlario.At.Common.GarlarioDecimal(150);
            m_oRefillSpeed = new Garlario.At.Common.GarlarioDecimal(150);
            m_StrUsedChannels = "0";
            m_EnumInjectionMode = Garlario.At.DocumentManagement.InjectionMode.Sequential;
        }

        /// <summary>
        /// Copies every setting from obj. The parent is stored last, so the property setters above
        /// still see a null parent and fire no notifications during the copy. If obj is null,
        /// nothing is copied and no parent is stored. The instance then keeps the initializer
        /// values, with Used false, UsedChannels null and Mode at its enum default.
        /// </summary>
        public InjectorValues(InjectorValues obj, InjectionBaseData parent)
        {
            if (obj != null)
            {
                this.Used = obj.Used;
                this.Volume = obj.Volume;
                this.m_VolumeRange = obj.m_VolumeRange;
                this.Speed = obj.Speed;
                this.m_SpeedRange = obj.m_SpeedRange;
                this.UsedChannels = obj.UsedChannels;
                this.m_oRefillSpeed = obj.m_oRefillSpeed;
                this.m_RefillSpeedRange = obj.m_RefillSpeedRange;
                this.m_oRefillVolume = obj.m_oRefillVolume;
                this.m_RefillVolumeRange = obj.m_RefillVolumeRange;
                this.Mode = obj.Mode;
                m_oParent = parent;
            }
        }

		/// <summary>
		/// Unlike the parameterless constructor, this leaves the initializer values in place
		/// (volume 100, speed 200), with UsedChannels null and Mode at its enum default.
		/// </summary>
		public InjectorValues( InjectionBaseData parent )
		{
			m_oParent = parent;
		}

		private InjectionBaseData m_oParent;

        /// <summary>
        /// Reassigning the parent sends no notification to the old or the new parent.
        /// </summary>
        public InjectionBaseData Parent
        {
            get { return m_oParent; }
            set { m_oParent = value; }
        }

        private bool m_bUsed;

        public bool Used
        {
            get { return m_bUsed; }
            // Notifies the parent on every assignment, even when the new value equals the old one,
            // since no comparison is made.
            set {
                if (m_oParent != null)
                    m_oParent.BeforeChangeValue();
                m_bUsed = value;
                if (m_oParent != null)
                    m_oParent.ChangedValue();
            }
        }

        /// <summary>
        /// The parameterless constructor overrides this initial value. It is kept only by the other
        /// two constructors.
        /// </summary>
        private Garlario.At.Common.GarlarioDecimal m_oVolume = new Garlario.At.Common.GarlarioDecimal(100); //in µl
        public Garlario.At.Common.GarlarioDecimal Volume
        {
			get { return m_oVolume; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_oVolume = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private Garlario.At.Common.NumRange m_VolumeRange;
        /// <summary>
        /// Only stored here. Volume is not checked against or clamped to this range in this class.
        /// </summary>
        public Garlario.At.Common.NumRange VolumeRange
        {
			get { return m_VolumeRange; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_VolumeRange = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private Garlario.At.Common.GarlarioDecimal m_oSpeed = new Garlario.At.Common.GarlarioDecimal(200); //in µl/s
        public Garlario.At.Common.GarlarioDecimal Speed
        {
			get { return m_oSpeed; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_oSpeed = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private Garlario.At.Common.GarlarioDecimal m_oRefillSpeed = new Garlario.At.Common.GarlarioDecimal(100); //in µl/s
        public Garlario.At.Common.GarlarioDecimal RefillSpeed
        {
			get { return m_oRefillSpeed; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_oRefillSpeed = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }
        private Garlario.At.Common.NumRange m_SpeedRange;
        public Garlario.At.Common.NumRange SpeedRange
        {
			get { return m_SpeedRange; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_SpeedRange = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private Garlario.At.Common.NumRange m_RefillSpeedRange;
        public Garlario.At.Common.NumRange RefillSpeedRange
        {
			get { return m_RefillSpeedRange; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_RefillSpeedRange = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        /// <summary>
        /// Unlike the other quantities, no constructor overrides this initial value, so every
        /// instance that is not copied starts with 500.
        /// </summary>
        private Garlario.At.Common.GarlarioDecimal m_oRefillVolume = new Garlario.At.Common.GarlarioDecimal(500); //in µl
        public Garlario.At.Common.GarlarioDecimal RefillVolume
        {
			get { return m_oRefillVolume; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_oRefillVolume = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private Garlario.At.Common.NumRange m_RefillVolumeRange;
        public Garlario.At.Common.NumRange RefillVolumeRange
        {
			get { return m_RefillVolumeRange; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_RefillVolumeRange = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private string m_StrUsedChannels;

        /// <summary>
        /// Kept as a raw string and never parsed here. The parameterless constructor sets it to
        /// "0".
        /// </summary>
        public string UsedChannels
        {
			get { return m_StrUsedChannels; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_StrUsedChannels = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

        private Garlario.At.DocumentManagement.InjectionMode m_EnumInjectionMode;
        public Garlario.At.DocumentManagement.InjectionMode Mode
        {
			get { return m_EnumInjectionMode; }
			set
			{
				if ( m_oParent != null )
					m_oParent.BeforeChangeValue();
				m_EnumInjectionMode = value;
				if ( m_oParent != null )
					m_oParent.ChangedValue();
			}
        }

    }
}
