using System;

namespace Wpf_VideoWall.Model
{
    /// <summary>
    /// Texts of the matrix page. The matrix types are the signal names that
    /// ViewGridControl.BuildMatrixCommand compares the device type and the menu headers with.
    /// The cmd_* texts describe, in list order, the frame BuildMatrixCommand builds for each
    /// protocol (list index 0 = protocol 1). Notation: &lt;INPUT&gt;, &lt;OUTPUT&gt;, &lt;ID&gt; as in
    /// user protocols; ":00" zero-padded, "-1" sent 0-based; "[..]..." once per output; hex
    /// bytes for binary frames with &lt;LEN&gt; length, &lt;TYPE&gt; device-type code, &lt;SUM&gt; byte
    /// sum, &lt;CHK&gt; check byte, &lt;XOR&gt; xor check; "?" is what ASCII sends for a non-ASCII
    /// character of the frame.
    /// </summary>
    public class PubVariable
    {
        // Matrix types (MatrixTypeList), in the order BuildMatrixCommand tests them.
        public readonly string HIVIEW = "HDMI";
        public readonly string ATTON = "USB_TypeC";
        public readonly string BOSMA = "AV";
        public readonly string NONE = "VGA";

        public readonly string none = "None";

        // Protocols 1 to 43.
        public readonly string cmdNone = @"*AV[<INPUT>W<OUTPUT>W]...<ID>W\r\n\r\n";
        public readonly string cmd_HiView1 = @"[<INPUT>W<OUTPUT>W]...<ID>W\r\nW";
        public readonly string cmd_HiView2 = "96 01 01 <LEN> <TYPE> [<OUTPUT-1> <INPUT-1>]... <CHK>";
        public readonly string cmd_HiView3 = @"<INPUT>X[<OUTPUT>]...\r";
        public readonly string cmd_HiView4 = "23 <ID> 00 <LEN> 04 [<OUTPUT-1> <INPUT-1> 56]... FF";
        public readonly string cmd_HiView5 = "C5 B1 <ID> <TYPE> <LEN> 15 52 <INPUT> [<OUTPUT>]... <SUM>";
        public readonly string cmd_HiView6 = @"???<ID>?<INPUT:00>[<OUTPUT:00>TV\n]...; all: ???<ID>?<INPUT:00>\nSV\n";
        public readonly string cmd_HiView7 = "FF <ID> <TYPE> <INPUT> [<OUTPUT>]... AA";
        public readonly string cmd_HiView8 = "96 <ID> 01 <LEN> <TYPE> [<OUTPUT-1> <INPUT-1>]... <CHK>";
        public readonly string cmd_HiView9 = "F4 <INPUT> 21 <OUTPUT> <ID> 00 <SUM>";
        public readonly string cmd_HiView10 = @"<INPUT>Y[<OUTPUT>W]...\r\n; all: <INPUT>ALL\r\n";
        public readonly string cmd_HiView11 = @"X[%_N<INPUT:00>V0<OUTPUT>]...\r";
        public readonly string cmd_HiView12 = @"<INPUT:000>,[<OUTPUT:000>W\r\n]...";
        public readonly string cmd_HiView13 = "F2 00 00 21 <OUTPUT> 00 00 <XOR> F2 00 00 22 <INPUT> 00 00 <XOR>";
        public readonly string cmd_HiView14 = "F2 00 <INPUT> 22 <OUTPUT> <ID> 00 <XOR>";
        public readonly string cmd_HiView15 = "<OUTPUT:00>Ma<INPUT:00>#a";
        public readonly string cmd_HiView16 = "VS<ID>W<INPUT>V[<OUTPUT>]...%";
        public readonly string cmd_HiView17 = @"<INPUT>W[<OUTPUT>W]...\r\n";
        public readonly string cmd_HiView18 = "BA <ID> 01 <LEN> <TYPE> [<OUTPUT-1> <INPUT-1>]... <SUM>";
        public readonly string cmd_HiView19 = @"[<INPUT>W<OUTPUT>W]...<ID>W\r\n\r\n";
        public readonly string cmd_HiView20 = "[F8 <INPUT> 00 81 <OUTPUT> 00 00 <SUM> FF F8 <INPUT> 00 80 <OUTPUT> 00 00 <SUM> FF]...";
        public readonly string cmd_HiView21 = @"<INPUT:00>W[<OUTPUT:00>]...W\r\n";
        public readonly string cmd_HiView22 = "[FF <INPUT> 00 81 <OUTPUT> 00 00 <SUM> FF <INPUT> 00 80 <OUTPUT> 00 00 <SUM>]...";
        public readonly string cmd_HiView23 = "[F4 00 20 <OUTPUT> 00 00 <CHK> 00 F4 <INPUT> 21 <OUTPUT> 00 00 <CHK> 00]...";
        public readonly string cmd_HiView24 = "96 <ID> 01 <LEN> A0 [<OUTPUT-1> <INPUT-1>]... 00";
        public readonly string cmd_HiView25 = "FF <ID> 09 <INPUT> [<OUTPUT>]... AA";
        public readonly string cmd_HiView26 = @"\r<ID><TYPE><INPUT>X[<OUTPUT>]...\r\n";
        public readonly string cmd_HiView27 = @"X<INPUT:00>\n[<OUTPUT:00>]...\r\n";
        public readonly string cmd_HiView28 = @"[<PREFIX of ID><OUTPUT:00>*AV<INPUT:00>\r]...";
        public readonly string cmd_HiView29 = "BB 01 <OUTPUT> <INPUT> 00 00 <ID> <SUM>";
        public readonly string cmd_HiView30 = "BB 04 00 02 <INPUT> <OUTPUT> <ID>";
        public readonly string cmd_HiView31 = "A5 00 <ID> 01 <OUTPUT> <INPUT> 01 <SUM>";
        public readonly string cmd_HiView32 = "<ID:00>W<INPUT:00>X[<OUTPUT:00>]...";
        public readonly string cmd_2 = "???<INPUT:000>[<OUTPUT:000>]...W";
        public readonly string cmd_3 = "<INPUT>W[<OUTPUT>X]...";
        public readonly string cmd_4 = @"<INPUT>Y[<OUTPUT>W]...\r\n";
        public readonly string cmd_5 = @"X<INPUT>V[<OUTPUT>]...\r\n";
        public readonly string cmd_6 = "<ID:00>W<INPUT:00>W[<OUTPUT:00>]...";
        public readonly string cmd_7 = "<E6+count> <ID> 20 00 <INPUT-1> [<OUTPUT-1>]... <CHK>";
        public readonly string cmd_8 = @"???<ID>?<INPUT:00>[<OUTPUT:00>TV\n]...; all: ???<ID>?<INPUT:00>\nSV\n";
        public readonly string cmd_9 = @"X<INPUT>*AV[<OUTPUT>]...\r";
        public readonly string cmd_10 = @"???<INPUT>??[<OUTPUT>]...\r; all: ???<INPUT>??????\r";
        public readonly string cmd_13 = @"???<ID>?<INPUT:00>[<OUTPUT:00>TV\n]...; all: ???<ID>ALL\n";

        // MatrixIdType 43 to 46 (protocols 44 to 47): the user protocols read back from file.
        public readonly string cmd_17 = "User protocol 1";
        public readonly string cmd_18 = "User protocol 2";
        public readonly string cmd_19 = "User protocol 3";
        public readonly string cmd_20 = "User protocol 4";
    }
}
