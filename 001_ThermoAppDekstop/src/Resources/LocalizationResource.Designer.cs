namespace ThermoAppDekstop.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан средством "StronglyTypedResourceBuilder"
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationResource {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizationResource() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ThermoAppDekstop.Resources.LocalizationResource", typeof(LocalizationResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Я принимаю условия.
        /// </summary>
        internal static string Accept_terms {
            get {
                return ResourceManager.GetString("Accept_terms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить палитру.
        /// </summary>
        internal static string Add_pallete {
            get {
                return ResourceManager.GetString("Add_pallete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить точку.
        /// </summary>
        internal static string Add_point {
            get {
                return ResourceManager.GetString("Add_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура воздуха.
        /// </summary>
        internal static string Air_temperature {
            get {
                return ResourceManager.GetString("Air_temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все.
        /// </summary>
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Другой интерфейс.
        /// </summary>
        internal static string Another_interface {
            get {
                return ResourceManager.GetString("Another_interface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Авторизация.
        /// </summary>
        internal static string Authorization {
            get {
                return ResourceManager.GetString("Authorization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Авто.
        /// </summary>
        internal static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим работы затвора.
        /// </summary>
        internal static string Automatic_shutter_mode {
            get {
                return ResourceManager.GetString("Automatic_shutter_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Средняя температура.
        /// </summary>
        internal static string Average_temperature {
            get {
                return ResourceManager.GetString("Average_temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Назад.
        /// </summary>
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Основные.
        /// </summary>
        internal static string Basic {
            get {
                return ResourceManager.GetString("Basic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Яркость.
        /// </summary>
        internal static string Brightness {
            get {
                return ResourceManager.GetString("Brightness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Калибровка.
        /// </summary>
        internal static string Calibration {
            get {
                return ResourceManager.GetString("Calibration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Цельсий.
        /// </summary>
        internal static string Celsius {
            get {
                return ResourceManager.GetString("Celsius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка центра.
        /// </summary>
        internal static string Center_circle {
            get {
                return ResourceManager.GetString("Center_circle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смена пароля.
        /// </summary>
        internal static string Change_password {
            get {
                return ResourceManager.GetString("Change_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите приоритет.
        /// </summary>
        internal static string Choose_priority {
            get {
                return ResourceManager.GetString("Choose_priority", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Круг.
        /// </summary>
        internal static string Circle {
            get {
                return ResourceManager.GetString("Circle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка минимальной температуры.
        /// </summary>
        internal static string Cold_temperature_point {
            get {
                return ResourceManager.GetString("Cold_temperature_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Цвет.
        /// </summary>
        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на COM-порты и устройства.
        /// </summary>
        internal static string COMPortsAndDevices {
            get {
                return ResourceManager.GetString("COMPortsAndDevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Состояние.
        /// </summary>
        internal static string Condition {
            get {
                return ResourceManager.GetString("Condition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключено.
        /// </summary>
        internal static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Контраст.
        /// </summary>
        internal static string Contrast {
            get {
                return ResourceManager.GetString("Contrast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка координат.
        /// </summary>
        internal static string Coordinate_point {
            get {
                return ResourceManager.GetString("Coordinate_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Страна.
        /// </summary>
        internal static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить все элементы.
        /// </summary>
        internal static string Delete_All_Elements {
            get {
                return ResourceManager.GetString("Delete_All_Elements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить элемент.
        /// </summary>
        internal static string Delete_element {
            get {
                return ResourceManager.GetString("Delete_element", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим удаления.
        /// </summary>
        internal static string Delete_mode {
            get {
                return ResourceManager.GetString("Delete_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить палитру.
        /// </summary>
        internal static string Delete_palette {
            get {
                return ResourceManager.GetString("Delete_palette", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить точку.
        /// </summary>
        internal static string Delete_point {
            get {
                return ResourceManager.GetString("Delete_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство.
        /// </summary>
        internal static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к устройству.
        /// </summary>
        internal static string Device_Connecting {
            get {
                return ResourceManager.GetString("Device_Connecting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось подключиться.
        /// </summary>
        internal static string Device_Connection_Error {
            get {
                return ResourceManager.GetString("Device_Connection_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Соединение с устройством разорвано.
        /// </summary>
        internal static string Device_Disconnected {
            get {
                return ResourceManager.GetString("Device_Disconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать профиль.
        /// </summary>
        internal static string Edit_profile {
            get {
                return ResourceManager.GetString("Edit_profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Email.
        /// </summary>
        internal static string Email {
            get {
                return ResourceManager.GetString("Email", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес электронной почты.
        /// </summary>
        internal static string Email_address {
            get {
                return ResourceManager.GetString("Email_address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Английский.
        /// </summary>
        internal static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ввод.
        /// </summary>
        internal static string Enter {
            get {
                return ResourceManager.GetString("Enter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фаренгейт.
        /// </summary>
        internal static string Fahrenheit {
            get {
                return ResourceManager.GetString("Fahrenheit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл не был найден.
        /// </summary>
        internal static string File_Not_Found {
            get {
                return ResourceManager.GetString("File_Not_Found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заполнить сверху.
        /// </summary>
        internal static string Fill_top {
            get {
                return ResourceManager.GetString("Fill_top", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершить.
        /// </summary>
        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Забыли пароль.
        /// </summary>
        internal static string Forgot_password {
            get {
                return ResourceManager.GetString("Forgot_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Формат.
        /// </summary>
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на От.
        /// </summary>
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на от 0,1 до 1.
        /// </summary>
        internal static string From01to1 {
            get {
                return ResourceManager.GetString("From01to1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на от 0 до 200.
        /// </summary>
        internal static string From0to200 {
            get {
                return ResourceManager.GetString("From0to200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на от 230 до 500.
        /// </summary>
        internal static string From230to500 {
            get {
                return ResourceManager.GetString("From230to500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на от 230 до 900.
        /// </summary>
        internal static string From230to900 {
            get {
                return ResourceManager.GetString("From230to900", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим усиления.
        /// </summary>
        internal static string Gain_mode {
            get {
                return ResourceManager.GetString("Gain_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Галерея.
        /// </summary>
        internal static string Gallery {
            get {
                return ResourceManager.GetString("Gallery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Основные настройки.
        /// </summary>
        internal static string General_settings {
            get {
                return ResourceManager.GetString("General_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пройти обучение.
        /// </summary>
        internal static string Go_through_the_tutorial {
            get {
                return ResourceManager.GetString("Go_through_the_tutorial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Высота.
        /// </summary>
        internal static string Height {
            get {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура выше.
        /// </summary>
        internal static string HighTemperatureNotification {
            get {
                return ResourceManager.GetString("HighTemperatureNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхний порог температуры.
        /// </summary>
        internal static string HighTemperatureThreshold {
            get {
                return ResourceManager.GetString("HighTemperatureThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхний порог температуры для уведомления.
        /// </summary>
        internal static string HighTemperatureThresholdForNotification {
            get {
                return ResourceManager.GetString("HighTemperatureThresholdForNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Верхний порог.
        /// </summary>
        internal static string HighThreshold {
            get {
                return ResourceManager.GetString("HighThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка максимальной температуры.
        /// </summary>
        internal static string Hot_temperature_point {
            get {
                return ResourceManager.GetString("Hot_temperature_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось открыть браузер.
        /// </summary>
        internal static string Info_Browser {
            get {
                return ResourceManager.GetString("Info_Browser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Потеряна связь с устройством.
        /// </summary>
        internal static string Info_Loss {
            get {
                return ResourceManager.GetString("Info_Loss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройки интерфейса.
        /// </summary>
        internal static string Interface_settings {
            get {
                return ResourceManager.GetString("Interface_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кельвин.
        /// </summary>
        internal static string Kelvin {
            get {
                return ResourceManager.GetString("Kelvin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Язык.
        /// </summary>
        internal static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Язык интерфейса.
        /// </summary>
        internal static string Language_interface {
            get {
                return ResourceManager.GetString("Language_interface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фамилия.
        /// </summary>
        internal static string Last_name {
            get {
                return ResourceManager.GetString("Last_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прямая.
        /// </summary>
        internal static string Line {
            get {
                return ResourceManager.GetString("Line", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наборы палитр.
        /// </summary>
        internal static string List_palettes {
            get {
                return ResourceManager.GetString("List_palettes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список точек.
        /// </summary>
        internal static string List_point {
            get {
                return ResourceManager.GetString("List_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вход.
        /// </summary>
        internal static string Login {
            get {
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура ниже.
        /// </summary>
        internal static string LowTemperatureNotification {
            get {
                return ResourceManager.GetString("LowTemperatureNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нижний порог температуры.
        /// </summary>
        internal static string LowTemperatureThreshold {
            get {
                return ResourceManager.GetString("LowTemperatureThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нижний порог температуры для уведомления.
        /// </summary>
        internal static string LowTemperatureThresholdForNotification {
            get {
                return ResourceManager.GetString("LowTemperatureThresholdForNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нижний порог.
        /// </summary>
        internal static string LowThreshold {
            get {
                return ResourceManager.GetString("LowThreshold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Главное.
        /// </summary>
        internal static string Main {
            get {
                return ResourceManager.GetString("Main", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка максимальной температуры.
        /// </summary>
        internal static string Maximum_temperature_point {
            get {
                return ResourceManager.GetString("Maximum_temperature_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дистанция измерения.
        /// </summary>
        internal static string Measurement_distance {
            get {
                return ResourceManager.GetString("Measurement_distance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пороги измерения температуры.
        /// </summary>
        internal static string Measurement_thresholds {
            get {
                return ResourceManager.GetString("Measurement_thresholds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на м.
        /// </summary>
        internal static string Metr {
            get {
                return ResourceManager.GetString("Metr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка минимальной температуры.
        /// </summary>
        internal static string Minimum_temperature_point {
            get {
                return ResourceManager.GetString("Minimum_temperature_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя.
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя учетной записи.
        /// </summary>
        internal static string Name_account {
            get {
                return ResourceManager.GetString("Name_account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название палитры.
        /// </summary>
        internal static string Name_palettes {
            get {
                return ResourceManager.GetString("Name_palettes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Далее.
        /// </summary>
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введенный вами цвет не годится для использования в качестве делителя..
        /// </summary>
        internal static string NotRightColor {
            get {
                return ResourceManager.GetString("NotRightColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбор.
        /// </summary>
        internal static string Objects_select {
            get {
                return ResourceManager.GetString("Objects_select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрано.
        /// </summary>
        internal static string Objects_selected {
            get {
                return ResourceManager.GetString("Objects_selected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выкл.
        /// </summary>
        internal static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вкл.
        /// </summary>
        internal static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Палитры.
        /// </summary>
        internal static string Palettes {
            get {
                return ResourceManager.GetString("Palettes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры палитры.
        /// </summary>
        internal static string Pallete_parameters {
            get {
                return ResourceManager.GetString("Pallete_parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры контрастности и яркости.
        /// </summary>
        internal static string Parameters_brigthness_contrast {
            get {
                return ResourceManager.GetString("Parameters_brigthness_contrast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры круговой области.
        /// </summary>
        internal static string Parameters_circular_area {
            get {
                return ResourceManager.GetString("Parameters_circular_area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры температурных точек.
        /// </summary>
        internal static string Parameters_console {
            get {
                return ResourceManager.GetString("Parameters_console", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры точки.
        /// </summary>
        internal static string Parameters_point {
            get {
                return ResourceManager.GetString("Parameters_point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль.
        /// </summary>
        internal static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Производительность.
        /// </summary>
        internal static string Performance {
            get {
                return ResourceManager.GetString("Performance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Производительность.
        /// </summary>
        internal static string Performance_quality {
            get {
                return ResourceManager.GetString("Performance_quality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Личный кабинет.
        /// </summary>
        internal static string Personal_account {
            get {
                return ResourceManager.GetString("Personal_account", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фото и видеоаппаратура.
        /// </summary>
        internal static string Photo_and_video {
            get {
                return ResourceManager.GetString("Photo_and_video", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точка.
        /// </summary>
        internal static string Point {
            get {
                return ResourceManager.GetString("Point", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Положение точки.
        /// </summary>
        internal static string Point_position {
            get {
                return ResourceManager.GetString("Point_position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температура точки.
        /// </summary>
        internal static string Point_temperature {
            get {
                return ResourceManager.GetString("Point_temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Положение.
        /// </summary>
        internal static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Профиль.
        /// </summary>
        internal static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные профиля.
        /// </summary>
        internal static string Profile_data {
            get {
                return ResourceManager.GetString("Profile_data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Качество.
        /// </summary>
        internal static string Quality {
            get {
                return ResourceManager.GetString("Quality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Излучательная способносность.
        /// </summary>
        internal static string Radiation_coeffcient {
            get {
                return ResourceManager.GetString("Radiation_coeffcient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Радиус.
        /// </summary>
        internal static string Radius {
            get {
                return ResourceManager.GetString("Radius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прямоугольник.
        /// </summary>
        internal static string Rectangle {
            get {
                return ResourceManager.GetString("Rectangle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры прямоугольника.
        /// </summary>
        internal static string Rectangular_parameters {
            get {
                return ResourceManager.GetString("Rectangular_parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Опорная точка.
        /// </summary>
        internal static string Reference {
            get {
                return ResourceManager.GetString("Reference", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отражённая температура.
        /// </summary>
        internal static string Reflection_temperature {
            get {
                return ResourceManager.GetString("Reflection_temperature", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Регистрация.
        /// </summary>
        internal static string Registration {
            get {
                return ResourceManager.GetString("Registration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запомнить меня.
        /// </summary>
        internal static string Remember_me {
            get {
                return ResourceManager.GetString("Remember_me", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Повторите пароль.
        /// </summary>
        internal static string Repeat_password {
            get {
                return ResourceManager.GetString("Repeat_password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сбросить настройки.
        /// </summary>
        internal static string Reset_settings {
            get {
                return ResourceManager.GetString("Reset_settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пройти обучение.
        /// </summary>
        internal static string Reset_tutorial {
            get {
                return ResourceManager.GetString("Reset_tutorial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После сброса настроек будут утеряны все сохранения. Уверены ли вы?.
        /// </summary>
        internal static string ResetSettingsText {
            get {
                return ResourceManager.GetString("ResetSettingsText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Русский.
        /// </summary>
        internal static string Russian {
            get {
                return ResourceManager.GetString("Russian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь сохранения.
        /// </summary>
        internal static string Save_location {
            get {
                return ResourceManager.GetString("Save_location", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить в ....
        /// </summary>
        internal static string Save_to {
            get {
                return ResourceManager.GetString("Save_to", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Масштабировать изображение.
        /// </summary>
        internal static string Scale_picture {
            get {
                return ResourceManager.GetString("Scale_picture", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбирать.
        /// </summary>
        internal static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать все.
        /// </summary>
        internal static string Select_all {
            get {
                return ResourceManager.GetString("Select_all", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите один и более объектов, чтобы их удалить&gt;.
        /// </summary>
        internal static string Select_item_delete {
            get {
                return ResourceManager.GetString("Select_item_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выберите папку.
        /// </summary>
        internal static string SelectFolder {
            get {
                return ResourceManager.GetString("SelectFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установить палитру.
        /// </summary>
        internal static string Set_palettes {
            get {
                return ResourceManager.GetString("Set_palettes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установки.
        /// </summary>
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим фотографированя.
        /// </summary>
        internal static string Shooting_mode {
            get {
                return ResourceManager.GetString("Shooting_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Магазин.
        /// </summary>
        internal static string Shop {
            get {
                return ResourceManager.GetString("Shop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры прибора нагрева.
        /// </summary>
        internal static string Shutter_mode {
            get {
                return ResourceManager.GetString("Shutter_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на С возвращением.
        /// </summary>
        internal static string Sign_in {
            get {
                return ResourceManager.GetString("Sign_in", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зарегистрированы.
        /// </summary>
        internal static string Sign_up {
            get {
                return ResourceManager.GetString("Sign_up", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пропустить.
        /// </summary>
        internal static string Skip {
            get {
                return ResourceManager.GetString("Skip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится информация о скриншоте с камеры..
        /// </summary>
        internal static string Stage_CameraFrame_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_CameraFrame_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Камера&gt;.
        /// </summary>
        internal static string Stage_CameraFrame_Name {
            get {
                return ResourceManager.GetString("Stage_CameraFrame_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете наблюдать температуру под курсором..
        /// </summary>
        internal static string Stage_InstrumentButton_Bin_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Bin_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Корзина&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Bin_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Bin_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете увеличить контрастность и яркость изображения для опознания важных нюансов..
        /// </summary>
        internal static string Stage_InstrumentButton_Brightness_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Brightness_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Яркость&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Brightness_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Brightness_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете установить параметры круга..
        /// </summary>
        internal static string Stage_InstrumentButton_Circle_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Circle_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Круг&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Circle_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Circle_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете установить параметры вывода изображений..
        /// </summary>
        internal static string Stage_InstrumentButton_Line_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Line_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Прямая&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Line_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Line_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете перейти к основному меню.
        /// </summary>
        internal static string Stage_InstrumentButton_MainMenu_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_MainMenu_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Главное меню&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_MainMenu_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_MainMenu_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете установить готовую палитру..
        /// </summary>
        internal static string Stage_InstrumentButton_Palettes_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Palettes_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Палитры&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Palettes_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Palettes_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете изменять цвета, указанные над изображением..
        /// </summary>
        internal static string Stage_InstrumentButton_PaletteScale_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_PaletteScale_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Шкала палитры&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_PaletteScale_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_PaletteScale_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете перейти в фото режим..
        /// </summary>
        internal static string Stage_InstrumentButton_PhotoMode_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_PhotoMode_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Фото режим&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_PhotoMode_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_PhotoMode_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете отметить отдельную точку на изображении..
        /// </summary>
        internal static string Stage_InstrumentButton_Point_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Point_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Точка&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Point_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Point_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете установить параметры прямоугольника..
        /// </summary>
        internal static string Stage_InstrumentButton_Rectangle_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Rectangle_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Прямоугольник&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_Rectangle_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_Rectangle_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете узнать температуру точки под курсором..
        /// </summary>
        internal static string Stage_InstrumentButton_TempUnderCursor_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_TempUnderCursor_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Температура под курсором&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_TempUnderCursor_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_TempUnderCursor_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете перейти в видеорежим..
        /// </summary>
        internal static string Stage_InstrumentButton_VideoMode_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_VideoMode_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Видеорежим&gt;.
        /// </summary>
        internal static string Stage_InstrumentButton_VideoMode_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentButton_VideoMode_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится информация о выбранном инструменте в левом боковом меню..
        /// </summary>
        internal static string Stage_InstrumentMenu_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_InstrumentMenu_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Меню инструмента&gt;.
        /// </summary>
        internal static string Stage_InstrumentMenu_Name {
            get {
                return ResourceManager.GetString("Stage_InstrumentMenu_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете выбрать готовый инструмент из буфера.
        /// </summary>
        internal static string Stage_MainMenu_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenu_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Главное меню&gt;.
        /// </summary>
        internal static string Stage_MainMenu_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenu_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится список устройств.
        /// </summary>
        internal static string Stage_MainMenuButton_Device_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Device_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Устройства&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Device_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Device_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь располагается ваша личная информация..
        /// </summary>
        internal static string Stage_MainMenuButton_Home_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Home_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Аккаунт&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Home_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Home_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится информация о устройстве.
        /// </summary>
        internal static string Stage_MainMenuButton_Info_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Info_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Информации&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Info_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Info_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выбираются палитры.
        /// </summary>
        internal static string Stage_MainMenuButton_Palettes_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Palettes_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Палитры&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Palettes_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Palettes_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводятся установки приложения..
        /// </summary>
        internal static string Stage_MainMenuButton_Settings_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Settings_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Настройки&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Settings_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Settings_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится список приседобретения проф. функций..
        /// </summary>
        internal static string Stage_MainMenuButton_Shop_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Shop_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Магазин&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Shop_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Shop_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете написать техническому менеджеру..
        /// </summary>
        internal static string Stage_MainMenuButton_Support_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Support_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Техническая поддержка&gt;.
        /// </summary>
        internal static string Stage_MainMenuButton_Support_Name {
            get {
                return ResourceManager.GetString("Stage_MainMenuButton_Support_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится информация о действующем параметре..
        /// </summary>
        internal static string Stage_Parametrs_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage_Parametrs_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Параметры&gt;.
        /// </summary>
        internal static string Stage_Parametrs_Name {
            get {
                return ResourceManager.GetString("Stage_Parametrs_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь можно получить ссылку на оф. сайт..
        /// </summary>
        internal static string Stage2_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage2_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Ссылка на сайт&gt;.
        /// </summary>
        internal static string Stage2_Name {
            get {
                return ResourceManager.GetString("Stage2_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь выводится текущее изображение с измерительного устройства..
        /// </summary>
        internal static string Stage4_GeneralInfo {
            get {
                return ResourceManager.GetString("Stage4_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Изображение с устройства&gt;.
        /// </summary>
        internal static string Stage4_Name {
            get {
                return ResourceManager.GetString("Stage4_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Здесь вы можете узнать обо всех инструментах.
        /// </summary>
        internal static string StartStage_GeneralInfo {
            get {
                return ResourceManager.GetString("StartStage_GeneralInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &lt;Инструменты&gt;.
        /// </summary>
        internal static string StartStage_Name {
            get {
                return ResourceManager.GetString("StartStage_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Техническая поддержка.
        /// </summary>
        internal static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Телефон.
        /// </summary>
        internal static string Telephone {
            get {
                return ResourceManager.GetString("Telephone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры температурной линии.
        /// </summary>
        internal static string Temperature_line_parameters {
            get {
                return ResourceManager.GetString("Temperature_line_parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметры температурной точки.
        /// </summary>
        internal static string Temperature_point_parameters {
            get {
                return ResourceManager.GetString("Temperature_point_parameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Температурные точки.
        /// </summary>
        internal static string Temperature_points {
            get {
                return ResourceManager.GetString("Temperature_points", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сдвиг температуры.
        /// </summary>
        internal static string Temperature_shift {
            get {
                return ResourceManager.GetString("Temperature_shift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Единицы температуры.
        /// </summary>
        internal static string TemperatureUnits {
            get {
                return ResourceManager.GetString("TemperatureUnits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Консоль тепловидения.
        /// </summary>
        internal static string Thermal_imaging_console {
            get {
                return ResourceManager.GetString("Thermal_imaging_console", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на до.
        /// </summary>
        internal static string to {
            get {
                return ResourceManager.GetString("to", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прозрачность.
        /// </summary>
        internal static string Transparency {
            get {
                return ResourceManager.GetString("Transparency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прозрачность атмосферы.
        /// </summary>
        internal static string Transparency_atmosphere {
            get {
                return ResourceManager.GetString("Transparency_atmosphere", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обучение.
        /// </summary>
        internal static string Tutorial {
            get {
                return ResourceManager.GetString("Tutorial", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не подключено.
        /// </summary>
        internal static string Unconnected {
            get {
                return ResourceManager.GetString("Unconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные пользователя.
        /// </summary>
        internal static string User_data {
            get {
                return ResourceManager.GetString("User_data", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка захвата видео.
        /// </summary>
        internal static string Video_Capt_Error {
            get {
                return ResourceManager.GetString("Video_Capt_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Видеорежим.
        /// </summary>
        internal static string Video_shooting_mode {
            get {
                return ResourceManager.GetString("Video_shooting_mode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ширина.
        /// </summary>
        internal static string Width {
            get {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Да.
        /// </summary>
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
