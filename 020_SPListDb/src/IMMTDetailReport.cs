using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ClosedXML.Excel;
using Microsoft.SharePoint.Client;
using SPListDb.Properties;

namespace SPListDb
{
    /// <summary>
    /// Интерфейс детального отчёта
    /// </summary>
    [ComVisible(true)]
    [Guid("D7D52238-795B-4AFA-8C03-6108AF23A6B6")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IMMTDetailReport
    {
        /// <summary>
        /// Подготавливает отчёт (создаёт его в памяти)
        /// </summary>
        /// <param name="logLevel">Уровень подробности протокола</param>
        /// <param name="columnNames">Имена столбцов (столько же, сколько будет ячеек в каждой строке отчёта)</param>
        [DispId(1)]
        void Open(LogLevel logLevel, String[] columnNames);

        /// <summary>
        /// Добавляет строку таблицы отчёта для указанных значений ячеек строки
        /// </summary>
        /// <param name="cellValues">Значения ячеек</param>
        [DispId(2)]
        void AddLine(String[] cellValues);

        /// <summary>
        /// Запись созданного отчёта в файл
        /// </summary>
        /// <param name="reportPath">Путь к файлу</param>
        /// <param name="tableName">Имя листа отчета</param>
        [DispId(3)]
        void SaveTo(String reportPath, String tableName);

        /// <summary>
        /// Закрывает и освобождает отчёт
        /// </summary>
        [DispId(4)]
        void Close();
    } // public interface IMMTDetailReport ...

    /// <summary>
    /// Расширение интерфейса IMMTDetailReport с форматами и типами столбцов
    /// </summary>
    [ComVisible(true)]
    [Guid("721AF010-65AD-4BB5-80DB-9459D02F2B9D")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IMMTDetailReport2 : IMMTDetailReport
    {
        /// <summary>
        /// Запись созданного отчёта в файл
        /// </summary>
        /// <param name="reportPath">Путь к файлу</param>
        /// <param name="tableName">Имя листа отчета</param>
        /// <param name="columnFormats">Форматы столбцов - столько, сколько columnNames в Open</param>
        [DispId(5)]
        void SaveTo2(String reportPath, String tableName, OBDAVIADetailReportColFmt[] columnFormats);

        /// <summary>
        /// Подготавливает отчёт (создаёт его в памяти)
        /// </summary>
        /// <param name="logLevel">Уровень подробности протокола</param>
        /// <param name="columnNames">Имена столбцов (столько же, сколько будет ячеек в каждой строке отчёта)</param>
        /// <param name="columnTypes">Типы столбцов</param>
        [DispId(6)]
        void Open2(LogLevel logLevel, String[] columnNames, OBDAVIADetailReportColType[] columnTypes);
    } // public interface IMMTDetailReport2 : IMMTDetailReport ...
} // namespace SPListDb ...
