using System;
using System.ComponentModel;

namespace PRIDETEC
{
    /// <summary>
    /// A partition or share of a drive, ordered and equal by its volume.
    /// </summary>
    public class PartitionInfo : IComparable<PartitionInfo>, IEquatable<PartitionInfo>, INotifyPropertyChanged
    {
        private string _label;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }
        public string Volume { get; set; }
        public string NetShareName { get; set; }
        public bool VaildNetCredentials { get; set; }

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("Label"));
            }
        }

        public int CompareTo(PartitionInfo other)
        {
            return String.Compare(Volume, null == other ? null : other.Volume, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(PartitionInfo other)
        {
            return null != other && 0 == CompareTo(other);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PartitionInfo);
        }

        public override int GetHashCode()
        {
            return null == Volume ? 0 : Volume.ToUpperInvariant().GetHashCode();
        }
    }

    /// <summary>
    /// Progress of a diagnostic operation on a drive.
    /// </summary>
    public class DiagnosticStatusEventArgs : EventArgs
    {
        public DiagnosticStatusEventArgs(string deviceUniqueId, DiagnosticOperations operation, string message, int percentComplete)
        {
            DeviceUniqueId = deviceUniqueId;
            Operation = operation;
            Message = message;
            PercentComplete = percentComplete;
        }

        public string DeviceUniqueId { get; private set; }
        public DiagnosticOperations Operation { get; private set; }
        public string Message { get; private set; }
        public int PercentComplete { get; private set; }
        public bool HasErrors { get; set; }
    }
}
