/*
 * Describes a grid layout option: rows, columns, name and stream type, where a 2 × 3 grid gives a
 * CameraCount of 6.
 */
using OscarDotNet;
using ApiDefs = OscarDotNet.ApiDefs;

namespace FenneDex.ViewModel
{
    public class GridItem
    {
        public int Rows { get; set; }
        public int Cols { get; set; }

        public string Name { get; set; }
        public ApiDefs.OscarStreamType StreamType { get; set; }
        public int CameraCount { get { return Rows * Cols; } }
    }
}
