using System.Runtime.CompilerServices;

namespace Garlario.At.Common.Messaging {

    /// <summary>
    /// A throttle set variable bounded delays to use between COM request
    /// </summary>
    public class Throttle {
        /// <summary>
        /// Speed is 0 until one of the setters runs, so a new throttle reports no delay.
        /// </summary>
        private int speed = 0;
        /// <summary>
        /// Defaults in milliseconds: 1000, 500 and 100 for the fast steps, 10000, 30000 and 60000
        /// for the slow steps.
        /// </summary>
        private int fast = 1000;
        private int faster = 500;
        private int fastest = 100;
        private int slow = 10000;
        private int slower = 30000;
        private int slowest = 60000;

        /// <summary>
        /// Initializes a throttle with the 6 standard delays but to be provided values
        /// </summary>
        /// <param name="Fast" >fast delay parameter</param>
        /// <param name="Faster" >faster delay parameter</param>
        /// <param name="Fastest">fastest delay parameter</param>
        /// <param name="Slow">slow delay parameter</param>
        /// <param name="Slower">slower delay parameter</param>
        /// <param name="Slowest">slowest delay parameter</param>
        public Throttle(int Fast, int Faster, int Fastest, int Slow, int Slower, int Slowest) {
            // The values are stored without checks, so their ordering and sign are up to the
            // caller.
            fast = Fast;
            faster = Faster;
            fastest = Fastest;
            slow = Slow;
            slower = Slower;
            slowest = Slowest;
        }
        ///<summary>
        ///Initializes a throttle with the 6 standard delays with their default values
        ///</summary>
        public Throttle() {}
        #region Delay setter interface

        /// <summary>
        /// Set the speed to bounded fast value
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Fast() {
            // Synchronized locks on the instance, so concurrent setters run one at a time and the
            // last one called wins.
            speed = fast;
        }

        /// <summary>
        /// Set the speed to bounded faster value
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Faster() {
            speed = faster;
        }
        /// <summary>
        /// Set the speed to bounded fastest value
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Fastest() {
            speed = fastest;
        }
        /// <summary>
        /// Set the speed to bounded slow value
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Slow() {
            speed = slow;
        }
        /// <summary>
        /// Set the speed to bounded slower value
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Slower() {
            speed = slower;
        }
        /// <summary>
        /// Set the speed to bounded slowest value
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Slowest() {
            speed = slowest;
        }
        /// <summary>
        /// Set the speed to a specific value
        /// </summary>
        /// <param name="milliseconds">The Delay in milliseconds between COM calls</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void GoThisFast(int milliseconds) {
            // Any value is accepted here, including zero or a negative number, without bounding to
            // the preset delays.
            speed = milliseconds;
        }
        /// <summary>
        /// The current speed or delay between COM calls
        /// </summary>
        public int Speed {
            // This getter takes no lock; reading an int field is atomic, so it returns either the
            // old or the new value.
            get { return speed; }
        }
        #endregion
    }
}
