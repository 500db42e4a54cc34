/*
 * Plain value types for the records of a bag file and for summary data about a local recording.
 * The header structs keep each field as three members: a length, a name and a value. Most of them
 * also end with an op field. Connection joins a connection header with its data record. The index
 * and chunk-info structs carry arrays of small fixed-size entries after their header fields.
 * Because these are structs, assignment copies the fields, but their arrays and lists are still
 * shared by reference.
 */
using System;
using System.Collections.Generic;

namespace Draverix
{
    public struct bag_header
    {
        public UInt32 bag_header_len;
        public UInt32 chunk_count_len;
        public string chunk_count_name;
        public UInt32 chunk_count_value;
        public UInt32 conn_count_len;
        public string conn_count_name;
        public UInt32 conn_count_value;
        public UInt32 index_pos_len;
        public string index_pos_name;
        /// <summary>
        /// index_pos_value is the only 64-bit value in this header; the others are 32-bit or a
        /// single byte.
        /// </summary>
        public UInt64 index_pos_value;
        public UInt32 op_len;
        public string op_name;
        public byte op_value;
    }

    public struct Chunk
    {
        public UInt32 chunk_header_len;
        public UInt32 size_len;
        public string size_name;
        public UInt32 size_value;
        public UInt32 compression_len;
        public string compression_name;
        /// <summary>
        /// The compression value is held as text, while the size value next to it is numeric.
        /// </summary>
        public string compression_value;
        public UInt32 op_len;
        public string op_name;
        public byte op_value;
    }

    public struct Connect_header
    {
        public UInt32 connect_header_len;
        public UInt32 topic_len;
        public string topic_name;
        public string topic_value;
        public UInt32 conn_len;
        public string conn_name;
        public UInt32 conn_value;
        public UInt32 op_len;
        public string op_name;
        public byte op_value;
    }

    /// <summary>
    /// Each of the six fields here has its length, name and value, and every value is a string;
    /// unlike the header structs, there is no op field.
    /// </summary>
    public struct Connect_data
    {
        public UInt32 connect_data_len;
        public UInt32 connect_message_definition_len;
        public string connect_message_definition_name;
        public string connect_message_definition_value;
        public UInt32 connect_callerid_len;
        public string connect_callerid_name;
        public string connect_callerid_value;
        public UInt32 connect_latching_len;
        public string connect_latching_name;
        public string connect_latching_value;
        public UInt32 connect_md5sum_len;
        public string connect_md5sum_name;
        public string connect_md5sum_value;
        public UInt32 connect_topic_len;
        public string connect_topic_name;
        public string connect_topic_value;
        public UInt32 connect_type_len;
        public string connect_type_name;
        public string connect_type_value;
    }

    /// <summary>
    /// Pairs one connection's header record with its data record; copying a Connection copies both.
    /// </summary>
    public struct Connection
    {
        public Connect_header connectHeader;
        public Connect_data connectData;
    }

    public struct indexDataData
    {
        public UInt64 time;
        public UInt32 offset;
    }

    public struct indexDataHeader
    {
        public UInt32 indexData_len;
        public UInt32 count_len;
        public string count_name;
        public UInt32 count_value;
        public UInt32 ver_len;
        public string ver_name;
        public UInt32 ver_value;
        public UInt32 conn_len;
        public string conn_name;
        public UInt32 conn_value;
        public UInt32 op_len;
        public string op_name;
        public byte op_value;
        /// <summary>
        /// Holds the time and offset entries that follow this index header; as an array field of a
        /// struct it is null until assigned.
        /// </summary>
        public indexDataData[] indexDataDataArray;
    }

    public struct chunk_info_data
    {
        public UInt32 conn;
        public UInt32 count;
    }

    public struct chunk_info
    {
        public UInt32 header_len;
        public UInt32 header_count_len;
        public string header_count_name;
        public UInt32 header_count_value;
        public UInt32 header_ver_len;
        public string header_ver_name;
        public UInt32 header_ver_value;
        public UInt32 header_start_time_len;
        public string header_start_time_name;
        public UInt64 header_start_time_value;
        public UInt32 header_chunk_pos_len;
        public string header_chunk_pos_name;
        public UInt64 header_chunk_pos_value;
        public UInt32 header_end_time_len;
        public string header_end_time_name;
        public UInt64 header_end_time_value;
        public UInt32 header_op_len;
        public string header_op_name;
        public byte header_op_value;
        public UInt32 data_len;
        /// <summary>
        /// Holds the entries after the chunk-info header fields, each pairing a connection value
        /// with a count; it is null until assigned.
        /// </summary>
        public chunk_info_data[] chunkInfoDataArray;
    }

    public struct StdMsgs
    {
        /// <summary>
        /// Keeps only scalar layout values of a point cloud; pointfield_len is just a number, and
        /// no field descriptor list is stored.
        /// </summary>
        public UInt32 height;
        public UInt32 width;
        public UInt32 pointfield_len;
        public bool is_bigendian;
        public UInt32 point_step;
        public UInt32 row_step;
        public bool is_dense;
    }

    /// <summary>
    /// Summary of one local file: its name, format, path and full path, its size as a long, a frame
    /// count, topic names with image topics in a separate list, a timestamp, and two flags.
    /// </summary>
    public struct LocalFileMsg
    {
        public string name;
        public string format;
        public string path;
        public string fullPath;
        public long size;
        public int frames;
        public List<string> bagTopics;
        public List<string> bagTopics_img;
        public UInt64 timesStamp;
        public bool isSecond;
        public bool isApollo;
    }
}
