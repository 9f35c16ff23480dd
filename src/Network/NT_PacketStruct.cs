/*
 * Plain data holders for the network module: a list of URI and file-path pairs, the parsed fields
 * of one reply packet, and the two parts of a received file description. Every string field starts
 * as an empty string rather than null. PacketStruct keeps each header field as the raw fixed-width
 * text that SetPacketStruct cuts out, padding included.
 */
using System;
using System.Collections.Generic;

namespace VeldeRel.Network
{
    /// <summary>
    /// The Datas setter replaces the whole list.
    /// </summary>
    public class TcpDataList
    {
        private List<TcpData> inListTcpData = new List<TcpData>();

        public List<TcpData> Datas
        {
            get { return inListTcpData; }
            set { inListTcpData = value; }
        }

        public void AddTcpData(TcpData data)
        {
            inListTcpData.Add(data);
        }
        /// <summary>
        /// Appends the items the other list holds at the time of the call; items added to it later
        /// do not appear here.
        /// </summary>
        public void AddTcpData(TcpDataList list)
        {
            inListTcpData.AddRange(list.Datas);
        }
    }

    public class TcpData
    {
        string inUri = "";
        string inFilePath = "";

        public TcpData()
        { }
        public string Uri
        {
            get { return inUri; }
            set { inUri = value; }
        }
        public string FilePath
        {
            get { return inFilePath; }
            set { inFilePath = value; }
        }
    }

    /// <summary>
    /// Fields are kept in the order they appear in a reply packet, all as text.
    /// </summary>
    public class PacketStruct
    {
        private String inPacketlen = "";
        private String inCVersion = "";
        private String inCPrepare = "";
        private String inSVersion = "";
        private String inSPrepare = "";
        private String inOpcode = "";
        private String inSubcode = "";
        private String inRespFlag = "";
        private String inTimeout = "";
        private String inResult = "";
        private String inBodytype = "";
        private String inBodylen = "";
        private String inBodydata = "";
        public PacketStruct() { }

        public String Packetlen
        {
            get { return inPacketlen; }
            set { inPacketlen = value; }
        }
        public String CVersion
        {
            get { return inCVersion; }
            set { inCVersion = value; }
        }
        public String CPrepare
        {
            get { return inCPrepare; }
            set { inCPrepare = value; }
        }
        public String SVersion
        {
            get { return inSVersion; }
            set { inSVersion = value; }
        }
        public String SPrepare
        {
            get { return inSPrepare; }
            set { inSPrepare = value; }
        }
        public String Opcode
        {
            get { return inOpcode; }
            set { inOpcode = value; }
        }
        public String Subcode
        {
            get { return inSubcode; }
            set { inSubcode = value; }
        }
        public String RespFlag
        {
            get { return inRespFlag; }
            set { inRespFlag = value; }
        }
        public String Timeout
        {
            get { return inTimeout; }
            set { inTimeout = value; }
        }
        public string sResult { get => inResult; set => inResult = value; }
        public string sBodytype { get => inBodytype; set => inBodytype = value; }
        public string sBodylen { get => inBodylen; set => inBodylen = value; }
        public string sBodydata { get => inBodydata; set => inBodydata = value; }
    }

    /// <summary>
    /// Holds the eight-character leading part of a reply body and the file name that follows it, as
    /// SetRecvInfo splits them.
    /// </summary>
    public class RecvInfo
    {
        private String inInsurNo = "";
        private String inFilename = "";
        public RecvInfo() { }

        public String sInsurNo { get => inInsurNo; set => inInsurNo = value; }
        public String sFilename { get => inFilename; set => inFilename = value; }

    }
}
