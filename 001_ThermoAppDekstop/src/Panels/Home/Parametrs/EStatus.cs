using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ThermoAppDekstop.Panels.Home.InstrumentsOnFrame;

namespace ThermoAppDekstop.Panels.Home.Parametrs
{
    //Возвращает статус того что делает инструмент (Работает) / Добавлен на фрейм() 
    public enum EStatus
    {
        /// <summary>
        /// Zero is the default for an unset value and marks an error.
        /// </summary>
        None, // Вообще ничего не значит, ошибка
        IsGoing, // Инструмент 
        IsPaused, // Пауза - этот статус у линий
        IsStoped // Останановлен - тут все понятно
    }
}
