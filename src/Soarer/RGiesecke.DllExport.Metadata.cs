/*
 * Small value types for native interop: a point and a size with int properties, and a serializable
 * point with public fields.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices.ComTypes;
using System.Web;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Shell;
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace Soarer
{
    public struct POINTL
    {
        public int X { get; set; }
        public int Y { get; set; }
    }
    public struct SIZEL
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
    [Serializable]
    public struct POINT
    {
        /// <summary>
        /// The lower-case fields serialize under the JSON names X and Y.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("X")] // ReSharper disable once InconsistentNaming
        public int x;
        [Newtonsoft.Json.JsonProperty("Y")] // ReSharper disable once InconsistentNaming
        public int y;
        public POINT(int x, int y) { this.x = x; this.y = y; }
        /// <summary>
        /// Converting to the WPF Point widens int to double, so no value is lost.
        /// </summary>
        public static implicit operator Point(POINT point) => new Point(point.x, point.y);
    }
}
