using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.Sockets;

namespace Draverix
{
    /// <summary>
    /// Packed so the block header, its four channel points and the trailing angles sit back to back
    /// with no padding, matching the byte stream the block is read from.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BeltarixBlock1
    {
        public BeltarixBlockHeader header;
        /// <summary>
        /// Marshalling needs a fixed count: exactly four channel points are copied per block, so
        /// the array must hold four elements when converting to bytes.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.Struct)]
        public BeltarixChannelPoint[] points;
        public BeltarixBlockFullAngles fullAngle;
    }

    /// <summary>
    /// Angle pair in the same 0.01 degree units as the block header, so a value of 1500 stands for
    /// 15 degrees.
    /// </summary>
    public struct BeltarixBlockChannelAngles
    {
        public Int16 h_angle;
        public Int16 v_angle;
    }

    /// <summary>
    /// Explicit offsets pin the 25 byte wire layout, from h_angle at 0 to reserved_flags at 24;
    /// moving a field changes what every later byte decodes to.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct BeltarixBlockHeader
    {
        [FieldOffset(0)]
        public Int16 h_angle; /// horizontal angle, 0.01 angle per unit
        [FieldOffset(2)]
        public Int16 v_angle; /// vertical angle, 0.01 angle per unit
        [FieldOffset(4)]
        public UInt16 ts_10us; /// timestamps in unit of 10 us.  range from scan start timestamp
        [FieldOffset(6)]
        public UInt16 scan_idx; /// scan index within a frame (revolution), start from 0. Indicates how many scan the point belong to in this frame
        [FieldOffset(8)]
        public UInt16 scan_id;   /// scan id within a revolution, start from 0. Indicates which scan the point belongs to within frame, useful for multi-return mode
        [FieldOffset(10)]
        public Int16 h_angle_diff_1; /// horizontal angle difference to next block, same unit as h_angle
        [FieldOffset(12)]
        public Int16 h_angle_diff_2; /// horizontal angle difference to next next block, same unit as h_angle
        [FieldOffset(14)]
        public Int16 h_angle_diff_3; /// horizontal angle difference to next next next block, same unit as h_angle, useful for glavo scanner
        [FieldOffset(16)]
        public Int16 v_angle_diff_1; /// vertical angle difference to next block, same unit as v_angle
        [FieldOffset(18)]
        public Int16 v_angle_diff_2; /// vertical angle difference to next next block, same unit as v_angle
        [FieldOffset(20)]
        public Int16 v_angle_diff_3; /// vertical angle difference to next next next block, same unit as v_angle, useful for glavo scanner
        [FieldOffset(22)]
        public byte in_roi;
        [FieldOffset(23)]
        public byte facet;
        [FieldOffset(24)]
        public byte reserved_flags;
    }


    /// <summary>
    /// No layout attribute, so the fields keep declaration order and each uint takes four bytes, 20
    /// bytes per point when marshalled.
    /// </summary>
    public struct BeltarixChannelPoint
    {
        public uint radius; // meters, up to 200 m
        public uint refl; // reflectance percent, 0-255
        public uint is_2nd_return; // is second strongest return, available in dual return mode
        public uint type; // 0: SpherePoint
        public uint elongation; // 0~255, signals, please refer to point_cloud_types.h for detailed information about each of the signals
    };
    /// <summary>
    /// Values are explicit because they are compared with the byte lidar_mode in BeltarixCommonHeader;
    /// WORK_MAX follows at 9 and only counts the modes.
    /// </summary>
    public enum BeltarixLidarMode
    {
        BELTARIX_LIDAR_MODE_NONE = 0,
        BELTARIX_LIDAR_MODE_SLEEP = 1,
        BELTARIX_LIDAR_MODE_STANDBY = 2,
        BELTARIX_LIDAR_MODE_WORK_NORMAL = 3,
        BELTARIX_LIDAR_MODE_WORK_SHORT_RANGE = 4,
        BELTARIX_LIDAR_MODE_WORK_CALIBRATION = 5,
        BELTARIX_LIDAR_MODE_PROTECTION = 6,
        BELTARIX_LIDAR_MODE_WORK_QUIET = 7,
        BELTARIX_LIDAR_MODE_WORK_INTERNAL_1 = 8,

        /// <summary>
        /// Count marker, not a real mode.
        /// </summary>
        BELTARIX_LIDAR_MODE_WORK_MAX
    }

    /// <summary>
    /// No explicit values, so the order fixes the numbers: ERROR is 0 and INVALID is 5. Inserting a
    /// member shifts every later value.
    /// </summary>
    public enum BeltarixLidarState
    {
        BELTARIX_LIDAR_STATE_ERROR,
        BELTARIX_LIDAR_STATE_STARTING,
        BELTARIX_LIDAR_STATE_READY,
        BELTARIX_LIDAR_STATE_STREAMING,
        BELTARIX_LIDAR_STATE_UNKNOWN,
        BELTARIX_LIDAR_STATE_INVALID
    }

    /// <summary>
    /// Implicit numbering from 0 in declaration order; reordering changes stored or compared
    /// values.
    /// </summary>
    public enum BeltarixTimeSyncConfig
    {
        /// use time in host
        BELTARIX_TIME_SYNC_CONFIG_HOST,

        /// use PTP time (IEEE-1588) in driver
        BELTARIX_TIME_SYNC_CONFIG_PTP,

        /// use GPS time in driver
        BELTARIX_TIME_SYNC_CONFIG_GPS,

        /// use time recorded when record packets
        BELTARIX_TIME_SYNC_CONFIG_FILE,

        /// use NTP time in driver
        BELTARIX_TIME_SYNC_CONFIG_NTP,
        
        /// <summary>
        /// Count marker used as an upper bound, not a selectable config.
        /// </summary>
        BELTARIX_TIME_SYNC_CONFIG_MAX
    };

    /// Lidar protocol type
    public enum BeltarixLidarProtocol
    {
        /// none protocol
        BELTARIX_LIDAR_PROTOCOL_NONE = 0,

        /// beltarix-pc over tcp protocol
        BELTARIX_LIDAR_PROTOCOL_RAW_TCP = 1,

        /// beltarix-pc over shared memory protocol
        BELTARIX_LIDAR_PROTOCOL_RAW_MEM = 2,

        /// beltarix-pc-xyz over tcp protocol
        BELTARIX_LIDAR_PROTOCOL_PCS_TCP = 3,

        /// beltarix-pc-xyz over udp protocol
        BELTARIX_LIDAR_PROTOCOL_PCS_UDP = 4,

        /// beltarix-pc over file protocol
        BELTARIX_LIDAR_PROTOCOL_RAW_FILE = 5,

        /// beltarix-pc-xyz over file protocol
        BELTARIX_LIDAR_PROTOCOL_PCS_FILE = 6,

        /// Livox SCI style packets over udp (network type 0 in Global.Net_SwitchNetType)
        BeltarixLidarProtocol_UDP_LivoxSCI = 7,

        /// plain udp (network types 1 and 2 in Global.Net_SwitchNetType)
        BeltarixLidarProtocol_UDP = 8,

        BELTARIX_LIDAR_PROTOCOL_MAX
    }

    /// Lidar status type
    public enum BeltarixLidarStatus
    {
        BELTARIX_LIDAR_STATUS_NONE = 0,
        BELTARIX_LIDAR_STATUS_TRANSITION = 1,
        BELTARIX_LIDAR_STATUS_NORMAL = 2,
        BELTARIX_LIDAR_STATUS_FAILED = 3,

        BELTARIX_LIDAR_STATUS_MAX
    };

    /// mirror mode type
    public enum BeltarixGalvoMode
    {
        /// no mirror is working
        BELTARIX_GALVO_MODE_NONE = 0,

        /// mirrors are working in a normal mode
        BELTARIX_GALVO_MODE_NORMAL,

        /// mirrors are working in a flyback mode
        BELTARIX_GALVO_MODE_FLYBACK,

        BELTARIX_GALVO_MODE_MAX
    };

    /// reflectance mode type
    public enum BeltarixReflectanceMode
    {
        /// not set
        BELTARIX_REFLECTANCE_MODE_NONE = 0,

        /// relative coefficient(intensity)
        BELTARIX_REFLECTANCE_MODE_INTENSITY,

        /// absolute coefficient(reflectivity)
        BELTARIX_REFLECTANCE_MODE_REFLECTIVITY,

        /// the converter's starting mode (LocalDataConvertor): reflectivity until a packet header says otherwise
        reflect_mode = BELTARIX_REFLECTANCE_MODE_REFLECTIVITY,

        BELTARIX_REFLECTANCE_MODE_MAX
    };

    /// multiple return mode type
    public enum BeltarixMultipleReturnMode
    {
        /// not set
        BELTARIX_MULTIPLE_RETURN_MODE_NONE = 0,

        /// a single return mode
        BELTARIX_MULTIPLE_RETURN_MODE_SINGLE,

        /// two strongest returns mode
        BELTARIX_MULTIPLE_RETURN_MODE_2_STRONGEST,

        /// display the strongest point and the furthest point
        BELTARIX_MULTIPLE_RETURN_MODE_2_STRONGEST_FURTHEST,

        BELTARIX_MULTIPLE_RETURN_MODE_MAX
    };

    /// <summary>
    /// The enum values are unit counts per meter, so a raw distance of 400 is 2 m at 200 units per
    /// meter and 1 m at 400.
    /// </summary>
    public enum BeltarixDistanceUnitPerMeter
    {
        kBeltarixDistanceUnitPerMeter200 = 200,
        kBeltarixDistanceUnitPerMeter400 = 400
    }

    /// vangle diff values for different sensors
    public enum BeltarixVAngleDiffBase
    {
        /// <summary>
        /// Per-sensor base for vertical angle differences; the numbers are kept as given and are
        /// not derived here.
        /// </summary>
        kBeltarixFaconVAngleDiffBase = 196,
        kBeltarixRobinEVAngleDiffBase = 0,
        kBeltarixRobinWVAngleDiffBase = 240
    }

    /// Galvo Laser Mode
    public enum BeltarixFrameDirection
    {
        /// top to bottom
        BELTARIX_FRAME_DIRECTION_DOWN,

        /// bottom to top
        BELTARIX_FRAME_DIRECTION_UP,

        BELTARIX_FRAME_DIRECTION_MAX
    };


    /// <summary>
    /// 65535 bytes is the largest size a 16 bit length can express, so any packet up to that length
    /// fits in this buffer.
    /// </summary>
    public struct En_BeltarixDataPacket
    {
        /// <summary>
        /// ByValArray makes marshalling copy exactly 65535 bytes inline, so a shorter array must be
        /// padded to that length first.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 65535)]
        public byte[] dataArray;
    };

    /// the input type
    public enum InputSource
    {
        SOURCE_NO = 0,
        SOURCE_FILE,    /// file input
        SOURCE_TCP,
        SOURCE_UDP,
        SOURCE_PCAP,
        SOURCE_MAX
    };

    public enum BeltarixLogLevel
    {
        /// a FATAL error has occurred
        BELTARIX_LOG_LEVEL_FATAL = 0,

        /// a CRITICAL error has occurred
        BELTARIX_LOG_LEVEL_CRITICAL = 1,

        /// an ERROR has occurred
        BELTARIX_LOG_LEVEL_ERROR = 2,

        /// temporary
        BELTARIX_LOG_LEVEL_TEMP = 3,

        /// a WARNING has occurred
        BELTARIX_LOG_LEVEL_WARNING = 4,

        /// the DEBUG information
        BELTARIX_LOG_LEVEL_DEBUG = 5,

        /// the information
        BELTARIX_LOG_LEVEL_INFO = 6,

        /// the information of a complete process
        BELTARIX_LOG_LEVEL_TRACE = 7,

        /// the information for debug
        BELTARIX_LOG_LEVEL_DETAIL = 8,

        BELTARIX_LOG_LEVEL_MAX
    }

    /// <summary>
    /// Device codes are 1 to 10 and check results start at 10001, so anything that indexes by code
    /// cannot assume dense values.
    /// </summary>
    public enum BeltarixMessageCode {
        BELTARIX_MESSAGE_CODE_NONE = 0,

        /// library version mismatches the required version
        BELTARIX_MESSAGE_CODE_LIB_VERSION_MISMATCH = 1,

        /// packets read from Lidar timeout
        BELTARIX_MESSAGE_CODE_READ_TIMEOUT = 2,

        /// cannot read packets from Lidar
        BELTARIX_MESSAGE_CODE_CANNOT_READ = 3,

        /// invalid config keys
        BELTARIX_MESSAGE_CODE_BAD_CONFIG_YAML = 4,

        /// overheat protection is triggered
        BELTARIX_MESSAGE_CODE_OVERHEAT_PROTECTION = 5,

        /// Lidar is working in a non-working mode
        BELTARIX_MESSAGE_CODE_TO_NON_WORKING_MODE = 6,

        /// reading file reach EOF
        BELTARIX_MESSAGE_CODE_READ_FILE_END = 7,

        /// reading raw mode file finished
        BELTARIX_MESSAGE_CODE_RAW_RECORDING_FINISHED = 8,

        /// clear buffered data from last use
        BELTARIX_MESSAGE_CODE_NEW_START = 9,

        /// ROI is changed
        BELTARIX_MESSAGE_CODE_ROI_CHANGED = 10,


        /// galvo mirror error result
        BELTARIX_MESSAGE_CODE_GALVO_MIRROR_CHECK_RESULT = 10001,

        /// max distance error result
        BELTARIX_MESSAGE_CODE_MAX_DISTANCE_CHECK_RESULT = 10002,
    };

    /// <summary>
    /// Point layouts are told apart by this number, read from the byte type field of the data
    /// packet, so the values must match the stream.
    /// </summary>
    public enum BeltarixItemType
    {
        BELTARIX_ITEM_TYPE_NONE = 0,

        /// type 1: spherical coordinates
        BELTARIX_ITEM_TYPE_SPHERE_POINTCLOUD = 1,

        /// type 2 (un supported): message
        BELTARIX_ITEM_TYPE_MESSAGE = 2,

        /// type 3 (un supported): log
        BELTARIX_ITEM_TYPE_MESSAGE_LOG = 3,

        /// type 4: cartesian coordinates
        BELTARIX_ITEM_TYPE_XYZ_POINTCLOUD = 4,

        /// type 5: spherical coordinates for Robin side E
        BELTARIX_ROBINE_ITEM_TYPE_SPHERE_POINTCLOUD = 5,

        /// type 6: cartesian coordinates for Robin side E
        BELTARIX_ROBINE_ITEM_TYPE_XYZ_POINTCLOUD = 6,

        /// type 7: spherical coordinates for Robin side W
        BELTARIX_ROBINW_ITEM_TYPE_SPHERE_POINTCLOUD = 7,

        /// type 8: cartesian coordinates for Robin side W
        BELTARIX_ROBINW_ITEM_TYPE_XYZ_POINTCLOUD = 8,

        /// type 9: spherical coordinates for Falcon III
        BELTARIX_FALCONIII_ITEM_TYPE_SPHERE_POINTCLOUD = 9,

        /// type 10: cartesian coordinates for Falcon III
        BELTARIX_FALCONIII_ITEM_TYPE_XYZ_POINTCLOUD = 10,

        BELTARIX_ITEM_TYPE_MAX
    }

    public enum BeltarixRecorderCallbackType
    {
        BELTARIX_RECORDER_CALLBACK_TYPE_NONE = 0,
        BELTARIX_RECORDER_CALLBACK_TYPE_RAW = 1,
        BELTARIX_RECORDER_CALLBACK_TYPE_RAW2 = 2,
        BELTARIX_RECORDER_CALLBACK_TYPE_RAW3 = 3,
        BELTARIX_RECORDER_CALLBACK_TYPE_RAW4 = 4,
        BELTARIX_RECORDER_CALLBACK_TYPE_CALI = 5,
        BELTARIX_RECORDER_CALLBACK_TYPE_SCATTER = 6,

        BELTARIX_RECORDER_CALLBACK_TYPE_MAX
    }

    /// <summary>
    /// Not marshalled in one piece: the two point arrays are managed references and are filled
    /// apart from the fixed header fields.
    /// </summary>
    public struct BeltarixDataPacket
    {
        public BeltarixCommonHeader innocommonheader;
        public UInt64 idx;            // 8 byte
        public UInt16 sub_idx;            // 2 byte
        public UInt16 sub_seq;             // 2 byte,  from 0 to N 
        public byte type;            // 1 byte
        public UInt32 item_number;
        public UInt16 item_size;
        public UInt32 topic;
        public byte scanner_direction;// 0 is vertical down, 1 is vertical up
        public UInt16 use_reflectance;
        public UInt16 multi_return_mode;
        public UInt16 confidence_level;
        public UInt16 is_last_sub_frame;
        public UInt16 is_last_sequence;
        public UInt16 has_tail;
        public UInt16 reserved_flag;

        /// <summary>
        /// A 12 bit signed range, -2048 to 2047, stored in an Int16.
        /// </summary>
        public Int16 roi_h_angle; /// [-2048, 2047], horizontal angle of ROI center, +right
        public Int16 roi_v_angle; /// [-2048, 2047], vertical angle of ROI center, +up

        public BeltarixBlock1[] block1Points;
        public beltarix_point[] beltarixXyzPoints;
    };
    /// <summary>
    /// The offsets pack a double at 17 and a UInt64 at 27 with no alignment, so this layout can
    /// only come from byte-wise copying, never from natural padding.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct BeltarixCommonHeader
    {
        [FieldOffset(0)]
        public BeltarixCommonVersion version; /// mainly for data packet format change purpose (beltarix_pointcloud_block_header)
        /// <summary>
        /// Offsets run 0 to 34, so this header takes 35 bytes; version fills bytes 0 to 5.
        /// </summary>
        [FieldOffset(6)]
        public UInt32 checksum; /// not used
        [FieldOffset(10)]
        public UInt32 size; /// size of the packet
        [FieldOffset(14)]
        public byte source_id; /// source index in raw file mode
        [FieldOffset(15)]
        public byte timestamp_sync_type; /// see beltarix_timestamp_sync_type for details
        [FieldOffset(16)]
        public byte reserved; /// reserved to ensure following field type alignment
        /// <summary>
        /// Typed double here while ts_us_end is UInt64; the two must be read with their own types
        /// even though both hold timestamps.
        /// </summary>
        [FieldOffset(17)]
        public Double ts_start_us; /// first channel view start TS (10 us unit), absolute timestamps
        [FieldOffset(25)]
        public byte lidar_mode;  /// type BeltarixLidarMode, lidar working mode
        [FieldOffset(26)]
        public byte lidar_status; /// type BeltarixLidarStatus, lidar status
        [FieldOffset(27)]
        public UInt64 ts_us_end; /// last channel view end TS (10 us unit), absolute timestamps
    }

    /// <summary>
    /// Six bytes, matching the next field of BeltarixCommonHeader at offset 6.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct BeltarixCommonVersion
    {
        /// <summary>
        /// Read as a little-endian UInt16 from bytes 0 and 1.
        /// </summary>
        [FieldOffset(0)]
        public UInt16 magic_number; /// Magic Number 0x5746
        [FieldOffset(2)]
        byte major_version;
        [FieldOffset(3)]
        byte minor_version;
        [FieldOffset(4)]
        public UInt16 reserved;
    }

    /// message level
    public enum BeltarixMessageLevel {
        /// a FATAL error has occurred
        BELTARIX_MESSAGE_LEVEL_FATAL = 0,

        /// a CRITICAL error has occurred
        BELTARIX_MESSAGE_LEVEL_CRITICAL = 1,

        /// an ERROR has occurred
        BELTARIX_MESSAGE_LEVEL_ERROR = 2,

        /// temporary
        BELTARIX_MESSAGE_LEVEL_TEMP = 3,

        /// a WARNING has occurred
        BELTARIX_MESSAGE_LEVEL_WARNING = 4,

        /// the DEBUG information
        BELTARIX_MESSAGE_LEVEL_DEBUG = 5,

        /// the information
        BELTARIX_MESSAGE_LEVEL_INFO = 6,

        /// the information of a complete process
        BELTARIX_MESSAGE_LEVEL_TRACE = 7,

        /// the information for debug
        BELTARIX_MESSAGE_LEVEL_DETAIL = 8,

        BELTARIX_MESSAGE_LEVEL_MAX
    };

    public enum BeltarixLidarExFault
    {
        BELTARIX_LIDAR_EX_FAULT_OTHER = 0
    }

    /// time sync type
    public enum BeltarixTimeSyncType
    {
        /// unknown, init value
        BELTARIX_TIME_SYNC_TYPE_NONE = 0,

        /// timestamps are recorded by host
        BELTARIX_TIME_SYNC_TYPE_RECORDED,

        /// timestamps are according to host
        BELTARIX_TIME_SYNC_TYPE_HOST,

        /// timestamps are sync time according to host clock, GPS not locked
        BELTARIX_TIME_SYNC_TYPE_GPS_INIT,

        /// timestamps are sync time according to GPS
        BELTARIX_TIME_SYNC_TYPE_GPS_LOCKED,

        /// GPS is lost, timestamps is calculated based on GPS
        BELTARIX_TIME_SYNC_TYPE_GPS_UNLOCKED,

        /// timestamps are sync time according to host clock, PTP not locked
        BELTARIX_TIME_SYNC_TYPE_PTP_INIT,

        /// timestamps are sync time according to PTP
        BELTARIX_TIME_SYNC_TYPE_PTP_LOCKED,

        /// PTP is not connected, timestamps are from PTP directly. Host does not sync with PTP timestamps in this time
        BELTARIX_TIME_SYNC_TYPE_PTP_UNLOCKED,

        /// timestamps are replaced with time of the file
        BELTARIX_TIME_SYNC_TYPE_FILE_INIT,

        /// timestamps are sync time according to host clock, NTP not locked
        BELTARIX_TIME_SYNC_TYPE_NTP_INIT,

        /// timestamps are sync time according to NTP
        BELTARIX_TIME_SYNC_TYPE_NTP_LOCKED,

        /// NTP is not connected, timestamps are from NTP directly. Host does not sync with PTP timestamps in this time
        BELTARIX_TIME_SYNC_TYPE_NTP_UNLOCKED,

        /// if previously it is locked(4), sensor time uses device clock in this state
        BELTARIX_TIME_SYNC_TYPE_GPS_LOST,

        /// if previously it is locked(7), sensor time uses device clock in this state
        BELTARIX_TIME_SYNC_TYPE_PTP_LOST,

        /// if previously it is locked(11), sensor time uses device clock in this state
        BELTARIX_TIME_SYNC_TYPE_NTP_LOST,

        /// count of enums, used to create array:
        BELTARIX_TIME_SYNC_TYPE_MAX
    }

    /// <summary>
    /// A managed, unmarshalled point: one-byte fields such as multi_return are laid out without a
    /// fixed wire size.
    /// </summary>
    public struct BeltarixXyzPoint
    {
        public float x; /// meter
        public float y; /// meter
        public float z; /// meter
        public float radius; /// meter


        public uint ts_10us; /// same definition as other timestamp fields
        public uint scan_id; /// device specific scan id. Could be polygon count of Robin W or laser id of Robin E
        public uint in_roi; /// is inside motor driven ROI
        public uint facet; /// device specific face info like reflective prism, mirror etc.

        public uint is_2nd_return; /// is second strongest return
        public byte multi_return; /// for Hunter
        public uint scan_idx; /// scan index within a frame (revolution), start from 0. Indicates how many scan the point belong to in this frame
        public uint refl; /// reflectance percent, 0~255
        public uint intensity; /// absolute intensity in mw
        public uint type; /// point type
        public uint elongation; /// elongation
        public uint channel; /// for Hunter
        public ushort ring_id; /// for Hunter
    }
}
