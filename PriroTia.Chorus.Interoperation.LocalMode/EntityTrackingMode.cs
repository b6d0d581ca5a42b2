namespace PriroTia.Chorus.Interoperation.LocalMode
{
    /// <summary>
    /// Determines the type of entity tracking mode.
    /// </summary>
    public enum EntityTrackingMode
    {
        /// <summary>
        /// Entity will not be included in the tracking data.
        /// </summary>
        NotIncluded,
        /// <summary>
        /// Entity will be included in the tracking data as deep copy.
        /// </summary>
        DeepCopy,
        /// <summary>
        /// Entity will be included in the tracking data as shadow. However, missing data may be read if entity is changed in place. If entity is bound to non-publish thread,
        /// an exception will be raised if the entity changed and tracking data being read in live mode.
        /// </summary>
        Shadow
    }
}
