/*
 * Plain record for one matrix protocol command: id, type, name, command text and two flags, with
 * no logic.
 */
using System;

namespace Wpf_VideoWall.Model
{
    public class MatrixProtocolModel
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Cmd { get; set; }
        public bool Model { get; set; }
        public bool IsHex { get; set; }
    }
}
