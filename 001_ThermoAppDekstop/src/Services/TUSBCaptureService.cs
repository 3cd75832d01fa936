using System;
using System.Threading.Tasks;
using USBSerialThermal;
using USBSerialThermal.Structs;

namespace ThermoAppDekstop.Services
{
    /// <summary>
    /// Facade сервиса захвата кадров и терминального обмена. Внутри держим
    /// USB (COM/CDC) и WiFi (TCP/Telnet) транспорты. При подключении USB
    /// становится активным; WiFi — только если активного нет или он не запущен.
    /// События и API активного транспорта пробрасываются UI-слою. При отключении
    /// активного линка переходим на другой живой транспорт.
    /// </summary>
    public class TUSBCaptureService : IUSBSerialThermal
    {
        /// <summary>
        /// Both transports are created once, live for the whole lifetime of this object and are
        /// only disposed together in Dispose.
        /// </summary>
        private readonly TUSBSerialThermal usbService;
        private readonly TWiFiSerialThermal wifiService;

        // Транспорт, события которого пробрасываются наружу.
        // Кадры/события от другого транспорта игнорируем
        private IUSBSerialThermal activeService;

        public event Action OnConnect;
        public event Action OnDisconnect;
        public event Action OnSerial;
        public event Action OnStart;
        public event Action<byte[], int, int, int> OnFrameCaptured;
        public event Action<(float Temperature, int X, int Y), (float Temperature, int X, int Y)> OnTemperatureData;

        public bool IsGotThermalMinMaxData => CurrentService.IsGotThermalMinMaxData;
        // Значения берём из активного транспорта.
        public (float Temperature, int X, int Y) ThermalData_Min => CurrentService.ThermalData_Min;
        public (float Temperature, int X, int Y) ThermalData_Max => CurrentService.ThermalData_Max;
        public DateTime ThermalDataUpdateTime => CurrentService.ThermalDataUpdateTime;
        public bool IsStart => CurrentService.IsStart;

        /// <summary>Готовность активного транспорта.</summary>
        public bool IsReady => CurrentService.IsReady;

        /// <summary>
        /// Активный транспорт; при отсутствии — usbService.
        /// </summary>
        private IUSBSerialThermal CurrentService => activeService ?? usbService;

        public TUSBCaptureService()
        {
            // Получает внешний COM-порт
            usbService = new TUSBSerialThermal(new TSerialWindows(9600));
            wifiService = new TWiFiSerialThermal();

            // USB starts as the active link, so WiFi events are dropped until USB is stopped or a
            // WiFi connect finds it not started.
            activeService = usbService;
            SubscribeToTransport(usbService, isUsb: true);
            SubscribeToTransport(wifiService, isUsb: false);
        }

        public void Start()
        {
            // Both transports run at the same time; which one reaches the UI is decided only by
            // activeService, not by which one is started.
            usbService.Start();
            wifiService.Start();
        }

        public void Stop()
        {
            usbService.Stop();
            wifiService.Stop();
        }

        /// <summary>
        /// Pause and Resume reach only the active transport; the other one keeps running.
        /// </summary>
        public void Pause() => CurrentService.Pause();
        public void Resume() => CurrentService.Resume();

        // ─── IThermalAPI ───────────────────────────────────────────────

        public Task<SThermalConfig> GetThermalConfigAsync() => CurrentService.GetThermalConfigAsync();
        public Task<bool> SetThermalConfigAsync(SThermalConfig ThermalConfig) => CurrentService.SetThermalConfigAsync(ThermalConfig);
        public void SET_COMPRESSION_METHOD(EThermalCompressionMethod ThermalCompressionMethod) => CurrentService.SET_COMPRESSION_METHOD(ThermalCompressionMethod);
        public void CALL_SHUTTER_EVENT() => CurrentService.CALL_SHUTTER_EVENT();
        public Task<bool?> RECAL_ONE_POINT(int temp) => CurrentService.RECAL_ONE_POINT(temp);
        public Task<bool?> RECAL_TWO_POINT(int temp1, int temp2) => CurrentService.RECAL_TWO_POINT(temp1, temp2);

        // ─── Терминальные команды ──────────────────────────────────────

        public bool SendCommand(string command) => CurrentService.SendCommand(command);

        // ─── Удобные обёртки (работают на обоих транспортах) ──────────

        /// <summary>Обновление SSID и пароля для подключения к WiFi-сети камеры.</summary>
        public bool SetNetworkInfo(string ssid, string password) => SendCommand($"WIFI_SET ssid={ssid};pass={password}\r\n");
        /// <summary>Отправка камере команды начала синхронизации RTC-часов.</summary>
        public bool StartRtc() => SendCommand("BEGINRTC");
        /// <summary>Удаление данных WiFi-сети из камеры.</summary>
        public bool WifiClear() => SendCommand("WIFI_CLR");

        /// <summary>Строка с диагностикой активного транспорта (для UI и логов).</summary>
        public string GetDebugText()
        {
            return CurrentService.GetDebugText();
        }

        public void Dispose()
        {
            usbService.Dispose();
            wifiService.Dispose();
        }

        // ─── Подписка / проброс событий с активного транспорта ────────

        private void SubscribeToTransport(IUSBSerialThermal service, bool isUsb)
        {
            // OnSerial is forwarded from both transports without the active-link filter that the
            // other events use.
            service.OnSerial += () => OnSerial?.Invoke();
            // Each lambda captures its own service, so handlers can tell which transport raised
            // the event by reference.
            service.OnConnect += () => TransportOnConnect(service, isUsb);
            service.OnDisconnect += () => TransportOnDisconnect(service);
            service.OnStart += () => TransportOnStart(service);
            service.OnFrameCaptured += (bytes, w, h, f) => TransportOnFrameCaptured(service, bytes, w, h, f);
            service.OnTemperatureData += (min, max) => TransportOnTemperatureData(service, min, max);
        }

        private void TransportOnConnect(IUSBSerialThermal service, bool isUsb)
        {
            // USB всегда берёт управление.
            // WiFi-линк становится активным, только если активного нет или он не запущен.
            if (isUsb || activeService is null || !activeService.IsStart)
            {
                activeService = service;
            }

            // Also true after a takeover just above, so the new link's connect is always reported.
            if (ReferenceEquals(activeService, service))
            {
                OnConnect?.Invoke();
            }
        }

        private void TransportOnDisconnect(IUSBSerialThermal service)
        {
            // A disconnect from a link that is not active changes nothing and is not reported.
            if (!ReferenceEquals(activeService, service))
            {
                return;
            }

            // Пытаемся перепрыгнуть на другой живой транспорт.
            activeService = usbService.IsStart ? usbService : wifiService.IsStart ? wifiService : usbService;
            OnDisconnect?.Invoke();
        }

        private void TransportOnStart(IUSBSerialThermal service)
        {
            if (ReferenceEquals(activeService, service))
            {
                OnStart?.Invoke();
            }
        }

        private void TransportOnFrameCaptured(IUSBSerialThermal service, byte[] imageBytes, int width, int height, int format)
        {
            // Frames from the inactive transport are dropped, so the UI never mixes images from
            // two cameras.
            if (!ReferenceEquals(activeService, service))
            {
                return;
            }

            OnFrameCaptured?.Invoke(imageBytes, width, height, format);
        }

        /// <summary>
        /// Temperature data uses the same active-link filter as frames, so min and max always come
        /// from the link that supplies the image.
        /// </summary>
        private void TransportOnTemperatureData(IUSBSerialThermal service, (float Temperature, int X, int Y) min, (float Temperature, int X, int Y) max)
        {
            if (!ReferenceEquals(activeService, service))
            {
                return;
            }

            OnTemperatureData?.Invoke(min, max);
        }
    }
}
