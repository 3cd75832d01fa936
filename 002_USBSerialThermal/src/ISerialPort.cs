namespace USBSerialThermal
{
    public interface ISerialPort : System.IDisposable
    {
        bool IsOpen { get; }
        string NewLine { get; set; }

        /// <summary>Свойство указывает на то, что требуемое устройство найдено</summary>
        bool IsFoundDevice { get; }

        /// <summary>Порт USB, например, COM17</summary>
        string PortName { get; }

        /// <summary>Скорость обмена с устройством</summary>
        int BaudRate { get; }

        /// <summary>Размер буфера приема</summary>
        int ReadBufferSize { get; set; }
        bool Open();
        void Close();
        void Search();
        /// <summary>
        /// Returns the number of bytes placed in buffer.
        /// </summary>
        int Read(byte[] buffer);
        void Write(string line);
        void WriteLine(string line);

    }
}
