using System;


namespace VideoStreaming
{
    /// <summary>
    /// RTP packet with a fixed 12-byte header: no CSRC list, no extension, no padding.
    /// </summary>
    class RTPpacket
    {
        // size of the RTP header: 12
        static int HEADER_SIZE = 12;

        // Fields that compose the RTP header
        public int Version;
        public int Padding;
        public int Extension;
        public int CC;
        public int Marker;
        public int PayloadType;
        public int SequenceNumber;
        public int TimeStamp;
        public int Ssrc;
        public byte[] header;
        
        // Payload size
        public int payload_size;
        public byte[] payload;



        // Constructor of an RTPpacket object from header fields and payload array
        public RTPpacket(int PType, int Framenb, int Time, byte[] data, int data_length)
        {
            // fill by default header fields
            Version = 2;
            Padding = 0;
            Extension = 0;
            CC = 0;
            Marker = 0;
            Ssrc = 0;

            // fill changing header fields
            SequenceNumber = Framenb;
            TimeStamp = Time;
            PayloadType = PType;

            // build the header bistream:
            // --------------------------
            header = new byte[HEADER_SIZE];

            // fill the header array of byte with RTP header fields
            header[0] = (byte)((Version << 6) | (Padding << 5) | (Extension << 4) | CC);
            // Marker in bit 7, payload type in the low 7 bits; type 26 gives 0x1A.
            header[1] = (byte)((Marker << 7) | PayloadType);
            // Big-endian low 16 bits of the frame number: 300 gives 0x01 0x2C, and 65536 wraps to
            // 0.
            header[2] = (byte)(SequenceNumber >> 8);
            header[3] = (byte)SequenceNumber;
            // Timestamp big-endian in bytes 4-7: 800 gives 00 00 03 20.
            for (int i = 0; i < 4; i++)
                header[7 - i] = (byte)(TimeStamp >> (8 * i));
            // SSRC in bytes 8-11, always 0 here.
            for (int i = 0; i < 4; i++)
                header[11 - i] = (byte)(Ssrc >> (8 * i));

            // fill the payload bitstream:
            // --------------------------
            payload_size = data_length;
            // The payload is copied, so the caller's buffer can be refilled after construction.
            payload = new byte[data_length];

            // fill payload array of byte from given data
            for (int i = 0; i < data_length; i++)
                payload[i] = data[i];

        }


        // return the total length of the RTP packet
        public int getlength()
        {
            return (payload_size + HEADER_SIZE);
        }


        // return the packet bitstream and its length
        public byte[] getpacket()
        {
            // construct the packet = header + payload
            byte[] packet = new byte[payload_size + HEADER_SIZE];
            // Each call builds a new array of header followed by payload.
            for (int i = 0; i < HEADER_SIZE; i++)
                packet[i] = header[i];
            for (int i = 0; i < payload_size; i++)
                packet[i + HEADER_SIZE] = payload[i];

            // return the packet
            return packet;
        }


        public string printheader()
        {
            string s = null;
            // Prints only the first 8 bytes in binary; the SSRC bytes are left out.
            for (int i = 0; i < (HEADER_SIZE - 4); i++)
            {
                for (int j = 7; j >= 0; j--)
                {
                    if (((1 << j) & header[i]) != 0) s += "1";
                    else s += "0";
                }
                s += " ";
            }
            return (s);
        }
    }
}
