namespace BelraRio.Devices
{
    /// <summary>
    /// Creates the devices of the whiteboard's feature (col01) and pen tray (col04) collections.
    /// </summary>
    [AddIn("DeviceCreators.Whiteboard")]
    internal class DeviceCreator : IDeviceCreator
    {
        private const string FeatureCollection = "#vid_6615&pid_0c20&col01";
        private const string PencaseCollection = "#vid_6615&pid_0c20&col04";

        public bool IsSupport(string path)
        {
            return path.Contains(FeatureCollection) || path.Contains(PencaseCollection);
        }

        public IDevice Create(string path)
        {
            IDevice device = path.Contains(PencaseCollection) ? new PencaseDevice() : new HidDevice();
            device.Initialize(path);
            return device;
        }
    }
}
