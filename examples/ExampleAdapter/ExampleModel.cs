/*
 * Declares the model contract that the adapter binds and the host prints, along with a class that
 * holds sample values for it. Every property is a plain read-write value with no checks, so any
 * validation comes from the ranges and controls set up in the adapter.
 */
using System;
using System.Drawing;

namespace ExampleAdapter
{
    /// <summary>
    /// The host's data source: the settings of one device. The adapter plug-in is registered for
    /// this interface, so any object implementing it finds ExampleDataSourceAdapter.
    /// </summary>
    public interface IExampleModel
    {
        string DeviceName { get; set; }
        string Comment { get; set; }
        string Notes { get; set; }
        string Password { get; set; }
        string SerialNumber { get; set; }
        string Mode { get; set; }
        string Channel { get; set; }
        bool Active { get; set; }
        string Direction { get; set; }
        int Retries { get; set; }
        int Volume { get; set; }
        double Timeout { get; set; }
        int Address { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        DateTime Start { get; set; }
        Font LabelFont { get; set; }
        Color Background { get; set; }
        string ScriptPath { get; set; }
        string Calibration { get; set; }
    }

    /// <summary>
    /// A plain implementation of <see cref="IExampleModel"/> with sample values.
    /// </summary>
    public class ExampleModel : IExampleModel
    {
        /// <summary>
        /// The sample values fit the adapter's editors. Mode, Channel and Direction are items of
        /// their lists, and Channel A is an enabled entry. SerialNumber matches the mask 000-000,
        /// Retries 3 lies within 0 to 10, and Volume 40 falls on a step of 10. Notes holds two
        /// lines for the multi-line box. The adapter shows Address 0x1F40 as 1F40.
        /// </summary>
        public ExampleModel()
        {
            DeviceName = "Sensor 1";
            Comment = "left wall";
            Notes = "First line\r\nSecond line";
            Password = "secret";
            SerialNumber = "123-456";
            Mode = "Slow";
            Channel = "A";
            Active = true;
            Direction = "North";
            Retries = 3;
            Volume = 40;
            Timeout = 2.5;
            Address = 0x1F40;
            Width = 640;
            Height = 480;
            Start = new DateTime(2024, 1, 15, 8, 30, 0);
            // The font is created once here and reaches the font editor through LabelFont. Commit
            // replaces the reference only if the editor returns a different Font.
            LabelFont = new Font("Tahoma", 9f);
            Background = Color.LightBlue;
            ScriptPath = "start.cmd";
            Calibration = "factory";
        }

        public string DeviceName { get; set; }
        public string Comment { get; set; }
        public string Notes { get; set; }
        public string Password { get; set; }
        public string SerialNumber { get; set; }
        public string Mode { get; set; }
        public string Channel { get; set; }
        public bool Active { get; set; }
        public string Direction { get; set; }
        public int Retries { get; set; }
        public int Volume { get; set; }
        public double Timeout { get; set; }
        public int Address { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public DateTime Start { get; set; }
        public Font LabelFont { get; set; }
        public Color Background { get; set; }
        public string ScriptPath { get; set; }
        public string Calibration { get; set; }
    }
}
