/*
 * Holds the data behind a new-sensor form and checks whether the form's edits differ from a stored
 * sensor record. The extension method ValuesEqualTo compares the editable values in
 * SensorFormFields with a Sensor from the database, field by field, and returns true only when no
 * compared field differs. SensorFormFields holds what the user can edit, while
 * SensorDisplayFormFields holds read-only labels, availability flags, the fixed list of log
 * intervals and live connection status. Both classes raise property-change notifications through
 * ObservableObject, so bound views update as each property is set.
 */
using System;
using System.Collections.Generic;
using Core.DAL.DBModel;
using Core.Utility.Services;
using Xamarin.Forms;
using Core.Utility.Custom;
using Core.Utility;
using Core.Utility.Properties;

namespace SharedCode.UI.Scene.NewSensor
{
    /// <summary>
    /// A static container, so ValuesEqualTo can be an extension method on SensorFormFields and the
    /// nested form types sit next to it.
    /// </summary>
    public static class NewSensorModel
    {

        /*******************
         * General methods *
         *******************/

        public static bool ValuesEqualTo(this SensorFormFields form, Sensor sensor)
        {
            // A missing form or sensor counts as "different", so callers that read a true result
            // as "nothing changed" never treat a null side as unchanged.
            if (form == null || sensor == null)
                return false;

            // Obtaining names from DB
            string sensorCommentName = sensor.Comment;

            // Images
            string sensorImageLinkName = sensor.ImageLink;
            // Null when the sensor has no Image or the Image has no bytes; the null-conditional
            // keeps a sensor without an image from throwing here.
            byte[] dbImageBytes = sensor.Image?.ImageBytes;
            byte[] UIImageBytes = form.ImageBytes;
            // Counts as equal when both references are the same, which includes both being null,
            // or when both arrays exist and have the same length; contents are not compared. For
            // example, two different 100-byte arrays are equal, a 100-byte form image against a
            // null DB image is not, and a null form image against any DB image is not.
            bool imageBytesEqual = UIImageBytes == dbImageBytes ? true : UIImageBytes != null && UIImageBytes.Length == dbImageBytes?.Length;

            // Main fields
            bool nameEqual = String.IsNullOrEmpty(form.Name) || (form.Name).Equals(sensor.Name);
            // Null and empty are treated alike: a blank form comment matches a null or empty DB
            // comment but not "abc", while a non-blank form comment must match exactly and is
            // case-sensitive.
            bool commentEqual = String.IsNullOrEmpty(form.Comment) ? String.IsNullOrEmpty(sensorCommentName) : form.Comment == sensorCommentName;

            // Selected project user
            bool projectUserEqual = String.IsNullOrEmpty(form.SelectedProjectUser) ? String.IsNullOrEmpty(sensor.CreatedBy) : form.SelectedProjectUser == sensor.CreatedBy;

            // Presets
            bool imageEqual = VersusTool<String, String>.Equals(form.ImageLink, sensorImageLinkName);
            // Both sides use null-conditionals, so a missing threshold on either side reduces to a
            // null UUID rather than an exception; presets are matched by UUID, not by name.
            bool thresholdEqual = VersusTool<String, String>.Equals(form.Threshold?.UUID, sensor.Threshold?.UUID);
            bool concreteMixEqual = VersusTool<string, string>.Equals(form.ConcreteMix?.UUID, sensor.Mix?.UUID);
            // Compares the form's pouring time with the sensor's local pouring time, so both sides
            // are meant to be in the same local time base.
            bool pouringTimeEqual = VersusTool<DateTime, DateTime>.Equals(form.PouringTime, sensor.LocalPouringTime);

            // Cable and body
            bool cableEqual = String.IsNullOrEmpty(form.CableName) || (form.CableName).Equals(sensor.CableName);
            // Unlike the comment, a blank cable or body name on the form counts as equal to any DB
            // value. For example, CableName "" against a stored "C1" is equal, but "C2" against
            // "C1" is not.
            bool bodyEqual = String.IsNullOrEmpty(form.BodyName) || (form.BodyName).Equals(sensor.BodyName);

            // Every compared field must match. MacAddress, DebugBuildDate, LocalStartTime and
            // LocalStartTimeString are not part of the comparison, so changing only those still
            // yields true.
            return nameEqual
                && commentEqual
                && imageEqual
                && thresholdEqual
                && concreteMixEqual
                && pouringTimeEqual
                && projectUserEqual
                && imageBytesEqual
                && cableEqual
                && bodyEqual;
        }

        /// <summary>
        /// Model component of the form.
        /// </summary>
        public class SensorFormFields : ObservableObject
        {
            /// <summary>
            /// Each property below stores its value and then raises a change notification for its
            /// own name. These setters have no equality check, so assigning the same value still
            /// notifies the view.
            /// </summary>
            private string _name;
            /// <summary>
            /// A blank name is treated by ValuesEqualTo as equal to any stored name.
            /// </summary>
            public string Name
            {
                get => _name;
                set
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }

            /// <summary>
            /// Not read by ValuesEqualTo, so edits here never make the form differ from the sensor.
            /// </summary>
            private string _macAddress;
            public string MacAddress
            {
                get => _macAddress;
                set
                {
                    _macAddress = value;
                    OnPropertyChanged(nameof(MacAddress));
                }
            }

            /// <summary>
            /// ValuesEqualTo compares these bytes with the stored image only by reference and
            /// length.
            /// </summary>
            private byte[] _imageBytes;
            public byte[] ImageBytes
            {
                get => _imageBytes;
                set
                {
                    _imageBytes = value;
                    OnPropertyChanged(nameof(ImageBytes));
                }
            }

            private string _comment;
            /// <summary>
            /// Matched exactly against the sensor's Comment, with null and empty treated as the
            /// same.
            /// </summary>
            public string Comment
            {
                get => _comment;
                set
                {
                    _comment = value;
                    OnPropertyChanged(nameof(Comment));
                }
            }

            private string _imageLink;
            /// <summary>
            /// Compared with the sensor's ImageLink through VersusTool, separately from the image
            /// bytes.
            /// </summary>
            public string ImageLink
            {
                get => _imageLink;
                set
                {
                    _imageLink = value;
                    OnPropertyChanged(nameof(ImageLink));
                }
            }

            private string _debugBuildDate;
            public string DebugBuildDate
            {
                get => _debugBuildDate;
                set
                {
                    _debugBuildDate = value;
                    OnPropertyChanged(nameof(DebugBuildDate));
                }
            }

            /// <summary>
            /// Stored separately from LocalStartTime, and neither one is kept in step with the
            /// other here.
            /// </summary>
            private string _localStartTimeString;
            public string LocalStartTimeString
            {
                get => _localStartTimeString;
                set
                {
                    _localStartTimeString = value;
                    OnPropertyChanged(nameof(LocalStartTimeString));
                }
            }

            /// <summary>
            /// Compared with the sensor's mix by UUID only, so two distinct objects with the same
            /// UUID count as equal.
            /// </summary>
            private ConcreteMix _concreteMix;
            public ConcreteMix ConcreteMix
            {
                get => _concreteMix;
                set
                {
                    _concreteMix = value;
                    OnPropertyChanged(nameof(ConcreteMix));
                }
            }

            private ParameterThreshold _parameterThreshold;
            /// <summary>
            /// Compared by UUID only, like ConcreteMix.
            /// </summary>
            public ParameterThreshold Threshold
            {
                get => _parameterThreshold;
                set
                {
                    _parameterThreshold = value;
                    OnPropertyChanged(nameof(Threshold));
                }
            }

            /// <summary>
            /// A DateTime struct, so it is DateTime.MinValue until assigned and never null; it is
            /// compared with the sensor's LocalPouringTime.
            /// </summary>
            private DateTime _pouringTime;
            public DateTime PouringTime
            {
                get => _pouringTime;
                set
                {
                    _pouringTime = value;
                    OnPropertyChanged(nameof(PouringTime));
                }
            }

            private DateTime _localStartTime;
            /// <summary>
            /// Not part of the comparison in ValuesEqualTo.
            /// </summary>
            public DateTime LocalStartTime
            {
                get => _localStartTime;
                set
                {
                    _localStartTime = value;
                    OnPropertyChanged(nameof(LocalStartTime));
                }
            }

            private List<string> _projectUsers;
            /// <summary>
            /// Routed through the base class's SetProperty rather than writing the field and
            /// notifying directly like most setters here.
            /// </summary>
            public List<string> ProjectUsers
            {
                get => _projectUsers;
                set { SetProperty(ref _projectUsers, value, nameof(ProjectUsers)); }
            }

            /// <summary>
            /// Starts as "" rather than null. With no user picked, ValuesEqualTo therefore matches
            /// only a sensor whose CreatedBy is null or empty.
            /// </summary>
            private string _selectedProjectUser = "";
            public string SelectedProjectUser
            {
                get => _selectedProjectUser;
                set { SetProperty(ref _selectedProjectUser, value, nameof(SelectedProjectUser)); }
            }

            private string _bodyName;
            /// <summary>
            /// A blank body name is treated by ValuesEqualTo as equal to any stored body name.
            /// </summary>
            public string BodyName
            {
                get => _bodyName;
                set
                {
                    _bodyName = value;
                    OnPropertyChanged(nameof(BodyName));
                }
            }

            private string _cableName;
            /// <summary>
            /// A blank cable name is treated by ValuesEqualTo as equal to any stored cable name.
            /// </summary>
            public string CableName
            {
                get => _cableName;
                set
                {
                    _cableName = value;
                    OnPropertyChanged(nameof(CableName));
                }
            }

        }

        /// <summary>
        /// Model component of the display.
        /// </summary>
        public class SensorDisplayFormFields : ObservableObject
        {
            /// <summary>
            /// Display-only values; none of these properties feed ValuesEqualTo.
            /// </summary>
            private string _thresholdName;
            public string ThresholdName
            {
                get => _thresholdName;
                set
                {
                    _thresholdName = value;
                    OnPropertyChanged(nameof(ThresholdName));
                }
            }

            private bool _isThresholdAvailable;
            public bool IsThresholdAvailable
            {
                get => _isThresholdAvailable;
                set
                {
                    _isThresholdAvailable = value;
                    OnPropertyChanged(nameof(IsThresholdAvailable));
                }
            }

            /// <summary>
            /// Starts true, so the form is editable until something turns this off.
            /// </summary>
            private bool _isEditable = true;
            public bool IsEditable
            {
                get => _isEditable;
                set
                {
                    _isEditable = value;
                    OnPropertyChanged(nameof(IsEditable));
                }
            }

            private string _mixName;
            public string MixName
            {
                get => _mixName;
                set
                {
                    _mixName = value;
                    OnPropertyChanged(nameof(MixName));
                }
            }

            private bool _isMixAvailable;
            public bool IsMixAvailable
            {
                get => _isMixAvailable;
                set
                {
                    _isMixAvailable = value;
                    OnPropertyChanged(nameof(IsMixAvailable));
                }
            }

            /// <summary>
            /// Set as a ready-made string; this class does no formatting of its own.
            /// </summary>
            private string _formattedPouringTime;
            public string FormattedPouringTime
            {
                get => _formattedPouringTime;
                set
                {
                    _formattedPouringTime = value;
                    OnPropertyChanged(nameof(FormattedPouringTime));
                }
            }

            private bool _isPouringTimeAvailable;
            public bool IsPouringTimeAvailable
            {
                get => _isPouringTimeAvailable;
                set
                {
                    _isPouringTimeAvailable = value;
                    OnPropertyChanged(nameof(IsPouringTimeAvailable));
                }
            }

            private bool _isLogIntervalEditable;
            public bool IsLogIntervalEditable
            {
                get => _isLogIntervalEditable;
                set
                {
                    _isLogIntervalEditable = value;
                    OnPropertyChanged(nameof(IsLogIntervalEditable));
                }
            }

            /// <summary>
            /// A fixed, ascending list of 21 log intervals from 1 to 1440 minutes, built once per
            /// instance. Each label is the count plus a localized unit, fetched when the instance
            /// is created. A language change afterwards does not relabel an existing instance.
            /// </summary>
            private readonly List<Interval> intervals = new List<Interval>
            {
                new Interval
                {
                    // Values below 60 use minute labels and values from 60 up use hour labels,
                    // with a singular key for exactly 1 minute and 1 hour. For example, Minutes =
                    // 120 gets "2 " plus the "hours" text.
                    Minutes = 1,
                    FriendlyName = "1 " + StringService.GetLocalizedString("new_sensor_log_interval_minute")
                },
                new Interval
                {
                    Minutes = 2,
                    FriendlyName = "2 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 3,
                    FriendlyName = "3 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 4,
                    FriendlyName = "4 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 5,
                    FriendlyName = "5 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 10,
                    FriendlyName = "10 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 15,
                    FriendlyName = "15 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 20,
                    FriendlyName = "20 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 25,
                    FriendlyName = "25 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 30,
                    FriendlyName = "30 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 45,
                    FriendlyName = "45 " + StringService.GetLocalizedString("new_sensor_log_interval_minutes")
                },
                new Interval
                {
                    Minutes = 60,
                    FriendlyName = "1 " + StringService.GetLocalizedString("new_sensor_log_interval_hour")
                },
                new Interval
                {
                    Minutes = 120,
                    FriendlyName = "2 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 180,
                    FriendlyName = "3 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 240,
                    FriendlyName = "4 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 300,
                    FriendlyName = "5 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 360,
                    FriendlyName = "6 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 420,
                    FriendlyName = "7 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 480,
                    FriendlyName = "8 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 720,
                    FriendlyName = "12 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                },
                new Interval
                {
                    Minutes = 1440,
                    FriendlyName = "24 " + StringService.GetLocalizedString("new_sensor_log_interval_hours")
                }

            };

            /// <summary>
            /// Pairs the numeric interval in minutes with the label shown to the user; only Minutes
            /// carries the value.
            /// </summary>
            public class Interval
            {
                public int Minutes { get; set; }
                public string FriendlyName { get; set; }
            }
            /// <summary>
            /// Has a getter only and returns the same list instance on every call, so it raises no
            /// change notification.
            /// </summary>
            public List<Interval> Intervals
            {
                get => intervals;
            }

            /// <summary>
            /// Starts null, so no interval is selected until a value is assigned.
            /// </summary>
            private Interval _selectedInterval;

            /// <summary>
            /// A plain reference with no check that the value comes from Intervals.
            /// </summary>
            public Interval SelectedInterval
            {
                get => _selectedInterval;
                set
                {
                    _selectedInterval = value;
                    OnPropertyChanged(nameof(SelectedInterval));
                }
            }

            // New connection
            private ImageSource _imageIcon;
            public ImageSource ImageIcon
            {
                get => _imageIcon;
                set
                {
                    _imageIcon = value;
                    OnPropertyChanged(nameof(ImageIcon));
                }
            }

            private bool _isSensorConnected;
            public bool IsSensorConnected
            {
                get => _isSensorConnected;
                set
                {
                    _isSensorConnected = value;
                    OnPropertyChanged(nameof(IsSensorConnected));
                }
            }

            /// <summary>
            /// Starts with a single span holding the localized "connecting" text, so the status
            /// shows something before the first connection update.
            /// </summary>
            private FormattedString _sensorConnectionStatus = new FormattedString
            {
                Spans = { new Span { Text = StringService.GetLocalizedString("sensor_data_connecting") } }
            };
            public FormattedString SensorConnectionStatus
            {
                get => _sensorConnectionStatus;
                set
                {
                    _sensorConnectionStatus = value;
                    OnPropertyChanged(nameof(SensorConnectionStatus));
                }
            }

            private Color _connectionStatusColor;
            /// <summary>
            /// A struct field, so it holds default(Color) until a status colour is assigned.
            /// </summary>
            public Color ConnectionStatusColor
            {
                get => _connectionStatusColor;
                set
                {
                    _connectionStatusColor = value;
                    OnPropertyChanged(nameof(ConnectionStatusColor));
                }
            }

            private string _liveTemperature;
            /// <summary>
            /// Kept as text, so the value arrives already formatted and Unit is shown separately.
            /// </summary>
            public string LiveTemperature
            {
                get => _liveTemperature;
                set
                {
                    _liveTemperature = value;
                    OnPropertyChanged(nameof(LiveTemperature));
                }
            }

            private string _unit;
            public string Unit
            {
                get => _unit;
                set
                {
                    _unit = value;
                    OnPropertyChanged(nameof(Unit));
                }
            }

            /// <summary>
            /// Starts with the no-signal icon from ResourceManager until a signal image is
            /// assigned.
            /// </summary>
            private ImageSource _connectionSignalImage = ResourceManager.GetIconOfNoSignal();
            public ImageSource ConnectionSignalImage
            {
                get => _connectionSignalImage;
                set
                {
                    _connectionSignalImage = value;
                    OnPropertyChanged(nameof(ConnectionSignalImage));
                }
            }

            private bool _isRetryEnabled;
            /// <summary>
            /// Starts false, so retry is unavailable until something enables it.
            /// </summary>
            public bool IsRetryEnabled
            {
                get => _isRetryEnabled;
                set
                {
                    _isRetryEnabled = value;
                    OnPropertyChanged(nameof(IsRetryEnabled));
                }
            }

            private string _retryText;
            public string RetryText
            {
                get => _retryText;
                set
                {
                    _retryText = value;
                    OnPropertyChanged(nameof(RetryText));
                }
            }

            /// <summary>
            /// Read once from the AppProperties singleton when the instance is created. If
            /// Instance() returns null, the comparison is null == 1, which is false. A later change
            /// to SensorType does not reach an existing instance unless IsSR3 is set again.
            /// </summary>
            private bool _isSR3 = AppProperties.Instance()?.SensorType == 1;

            public bool IsSR3
            {
                get => _isSR3;
                set
                {
                    _isSR3 = value;
                    OnPropertyChanged(nameof(IsSR3));
                }
            }
        }

        /// <summary>
        /// No explicit values are given, so OffLine is 0 and Online is 1 by declaration order.
        /// Reordering the members changes those numbers.
        /// </summary>
        public enum SensorConnectionType
        {
            OffLine,
            Online
        }
    }
}
