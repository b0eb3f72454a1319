namespace Encore.DataContainers.Prescription
{
    /// <summary>
    /// A patient's device prescription; InteractionID is the HL7 interaction it came with.
    /// </summary>
    public class DeviceRxData
    {
        /// <summary>
        /// An int that stays 0 until set, so 0 can mean no interaction was recorded.
        /// </summary>
        public int InteractionID { get; set; }
    }
}
