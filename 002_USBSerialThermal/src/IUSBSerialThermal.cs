using System;

namespace USBSerialThermal
{
    public interface IUSBSerialThermal : IThermalAPI, IDisposable
    {
        void Start();
        void Stop();
        void Pause();
        void Resume();

        /// <summary>Вызывается при каждом успешном подключении устройства к приложению</summary>
        event Action OnConnect;

        /// <summary>Вызывается при любом отключении устройства от приложения</summary>
        event Action OnDisconnect;

        /// <summary>Вызывается при каждой передаче/полуучении данных от внешнего устройства</summary>
        event Action OnSerial;

        /// <summary>Вызывается при начале приема как функций передачи данных с устройства, так и самих кадров видео</summary>
        event Action OnStart;

        /// <summary>Приходит кадр видеоданных, обработанных в программе. И данные о тепле</summary>
        event Action<byte[], int, int, int> OnFrameCaptured;

        /// <summary>Свойство, что программа работает</summary>
        bool IsStart { get; }

        /// <summary>Свойство, что всё готово, можно и нужно что-то делать</summary>
        bool IsReady { get; }

        [Obsolete]
        string GetDebugText();
    }
}
