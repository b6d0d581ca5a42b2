using PriroTia.Chorus.InteroperationBaseline;

namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// Result returned by a method without return value to return followed action of an instance method
    /// </summary>
    public class ReturnWithInstanceServiceProvider : PriroTia.Chorus.InteroperationBaseline.ReturnWithInstanceServiceProvider
    {
        /// <summary>
        /// The field keeps the local-mode type while the property exposes it as the base
        /// InstanceServiceProvider, so callers outside this mode see only the base API.
        /// </summary>
        private LocalModeInstanceServiceProvider instanceServiceProvider;

        /// <summary>
        /// Creates a result.
        /// </summary>
        /// <param name="instanceServiceProvider">Instance service provider used for subscriber behavior operation.</param>
        public ReturnWithInstanceServiceProvider(LocalModeInstanceServiceProvider instanceServiceProvider)
        {
            // Null is stored as given; the property then returns null.
            this.instanceServiceProvider = instanceServiceProvider;
        }

        /// <summary>
        /// Gets the instance service provider assigned by this behavior.
        /// </summary>
        public override InstanceServiceProvider InstanceServiceProvider
        {
            get { return instanceServiceProvider; }
        }
    }

    /// <summary>
    /// Result returned by a method with return value to return followed action of an instance method.
    /// </summary>
    public class ReturnWithInstanceServiceProvider<TReturn> : PriroTia.Chorus.InteroperationBaseline.ReturnWithInstanceServiceProvider<TReturn>
    {
        /// <summary>
        /// Both values are fixed at construction; neither property has a setter.
        /// </summary>
        private LocalModeInstanceServiceProvider instanceServiceProvider;
        private TReturn instanceReturn;

        /// <summary>
        /// Creates a result.
        /// </summary>
        /// <param name="instanceServiceProvider">Instance service provider used for subscriber behavior operation.</param>
        /// <param name="instanceReturn">Return value of the subscriber instance.</param>
        public ReturnWithInstanceServiceProvider(LocalModeInstanceServiceProvider instanceServiceProvider, TReturn instanceReturn)
        {
            this.instanceServiceProvider = instanceServiceProvider;
            // The subscriber's return value is held as TReturn, so a value type stays unboxed
            // here, unlike the object fields of the tracking records.
            this.instanceReturn = instanceReturn;
        }

        /// <summary>
        /// Gets the instance service provider assigned by this behavior.
        /// </summary>
        public override InstanceServiceProvider InstanceServiceProvider
        {
            get { return instanceServiceProvider; }
        }

        /// <summary>
        /// Gets the return value of the subscriber instance.
        /// </summary>
        public override TReturn InstanceReturn
        {
            get { return instanceReturn; }
        }
    }
}
