using System.Collections.Generic;

namespace ThermoAppDekstop.Panels.Home.InstrumentsOnFrame
{
    /// <summary>
    /// A measurement tool placed on the thermal frame.
    /// </summary>
    public interface IInstrumentOnFrame
    {
        public string InstrumentName { get; set; }

        // Событие выбора элемента
        public event System.EventHandler ElementSelected;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // Создает объект на frame
        public IInstrumentOnFrame Create();

        //Выбран ли элемент или нет для его дальнейшего отображения на Frame
        public bool IsSelected { get; set; }

        // Возвращает все точки из кложего инструмента
        public List<(float,float,float)> GetParametrs();
    }
}
