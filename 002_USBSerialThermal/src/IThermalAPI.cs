using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using USBSerialThermal.Structs;

namespace USBSerialThermal
{
    public interface IThermalAPI
    {
        Task<SThermalConfig> GetThermalConfigAsync();
        Task<bool> SetThermalConfigAsync(SThermalConfig ThermalConfig);

        /// <summary>Так как в момент обратного вызова значения структуры могут изменится, поэтому мы возвращаем копию цифр, а не ссылку на объект</summary>
        event Action<(float Temperature, int X, int Y), (float Temperature, int X, int Y)> OnTemperatureData;

        /// <summary>Получены тепловые данные о минимальной и максимальной температуре</summary>
        bool IsGotThermalMinMaxData { get; }

        /// <summary>Данные теплового датчика, минимум</summary>
        (float Temperature, int X, int Y) ThermalData_Min { get; }

        /// <summary>Данные теплового датчика, максимум</summary>
        (float Temperature, int X, int Y) ThermalData_Max { get; }

        /// <summary>Время обновления данных датчика температуры (не кадров видеоизображения)</summary>
        DateTime ThermalDataUpdateTime { get; }
        /// <summary>
        /// The choice of method decides which decoder the incoming frames need.
        /// </summary>
        void SET_COMPRESSION_METHOD(EThermalCompressionMethod ThermalCompressionMethod);
        void CALL_SHUTTER_EVENT();

        /// <summary>Калибровка базовой температуры.</summary>
        /// <param name="temp">Калибровочная температура, задается пользователем, при разрешении 320*240 целое 0.. 120 </param>
        /// <returns>True - если успешно</returns>
        Task<bool?> RECAL_ONE_POINT(int temp);

        /// <summary>Калибровка базовой температуры и коэффициента смещения.</summary>
        /// <param name="temp1">Калибровочная температура базы, задается пользователем, при разрешении 320*240 целое 0.. 120 </param>
        /// <param name="temp2">Калибровочная температура в диапазоне [temp1–15°, temp1+15°], задается пользователем, при разрешении 320*240 целое 0.. 120 </param>
        /// <returns>True - если успешно</returns>
        Task<bool?> RECAL_TWO_POINT(int temp1, int temp2);
        bool SendCommand(string command);
    }
}
