using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Windows.Forms;
using ClosedXML.Excel;
using Microsoft.SharePoint.Client;
using SPListDb.Properties;
using SP = Microsoft.SharePoint.Client;

namespace SPListDb
{
    public static partial class Utils
    {
        private const int SP_VERSION_ONLINE = 16; // SPO-только значение версии, возвращаемое сервером

        /// <summary>
        /// Метод расширения класса string, преобразует его в SecureString
        /// </summary>
        /// <param name="pwd">Текст (пароль пользователя)</param>
        /// <returns>Экземпляр SecureString с этим паролём</returns>
        public static SecureString ToSecureString(this String pwd)
        {
            var res = new SecureString();
            if (String.IsNullOrEmpty(pwd))
                return res;

            foreach (char ch in pwd)
                res.AppendChar(ch);

            return res;
        }

        /// <summary>
        /// Узнаёт тип SP и возвращает соответствующий экземпляр ICredentials
        /// </summary>
        /// <param name="user">Login, желательно в полной форме вроде accountname@domain.com</param>
        /// <param name="pwd">Пароль</param>
        /// <param name="onWriteLog">Протоколирование шагов</param>
        /// <returns>Экземпляр SharePointOnlineCredentials если SP on-line, или NetworkCredential для локального случая</returns>
        public static ICredentials GetSPCredentials(String user, SecureString pwd, Action<LogLevel, String> onWriteLog)
        {
            // Выделим идентичный код в функцию, с целью идентичного применения в случае
            // исключений ArgumentException и WebException
            Func<ICredentials> get_net_credentials = () =>
                {
                    // Надо: a) выделить домен из логина
                    //       b) выделить собственно аккаунт из логина
                    //       c) воспользоваться для получения учётки
                    int backslash_i = user.IndexOf('\\');     // формат domain\user
                    // When the login contains both a backslash and an '@', the backslash form
                    // wins; a leading separator at index 0 is ignored and the whole login is used
                    // without a domain.
                    int last_at_i = user.LastIndexOf('@');          // формат user@domain (последнее вхождение, чтобы поддержать адрес почты как часть логина)
                    String domain = string.Empty;
                   
                    // Выделяем домен
                    if ( 0 < backslash_i )
                    {
                        domain = user.Substring(0, backslash_i);
                        user = user.Substring(backslash_i + 1);
                    } // if ( 0 < backslash_i ) ...
                    else if ( 0 < last_at_i )
                    {
                        domain = user.Substring(last_at_i + 1); // Всё что за '@' - не входит в логин! и входит в домен
                        user = user.Substring(0, last_at_i); // *всегда* последнее вхождение '@' - не входит в логин! и входит в домен
                    } // else if ( 0 < last_at_i ) ...
                   
                    if ( !String.IsNullOrEmpty(domain) )
                    {
                        // This logs the user and domain but never the password.
                        onWriteLog.Invoke(LogLevel.Full, $"Trying to get network credentials with user '{user}' and domain '{domain}'...");
                        return new NetworkCredential(user, pwd, domain);
                    }

                    return new NetworkCredential(user, pwd);
                }; // Func<ICredentials> get_net_credentials = () => ...

            try
            {
                onWriteLog.Invoke(LogLevel.Full, "Trying to get SharePoint online credentials...");

                // A WebException here means the server answered the online sign-in attempt with an
                // error; an ArgumentException is handled as a login that the online credentials
                // reject, and both can fall back to network credentials.
                return new SharePointOnlineCredentials(user, pwd);
            }
            catch (WebException e)
            {
                // Получаем HttpWebResponse
                var resp = e.Response as HttpWebResponse;
                // resp is null when the failure produced no HTTP response, such as a DNS or
                // connection error, and the exception is rethrown below.
                onWriteLog.Invoke(LogLevel.Full, $"Web exception occurs. Status: {resp?.StatusCode}");
                // Only a 401 answer leads to the version check; any other status is rethrown
                // unchanged. Writing "throw e" resets the stack trace to this line.
                if (resp == null || resp.StatusCode != HttpStatusCode.Unauthorized)
                    throw e;

                // Получаем хедер с версией
                var version_header = resp.Headers["MicrosoftSharePointTeamServices"];
                // Without the version header the server type cannot be told, so the original error
                // is propagated.
                if (version_header == null)
                    throw e;

                // Получаем версию
                var version_str = version_header.ToString();
                // Запихиваем туда major-номер и сравниваем с 16
                var version = Convert.ToByte(version_str.Substring(0, version_str.IndexOf('.')));
                // The major number is the text before the first '.', so "15.0.0.4420" gives 15. A
                // header without a '.' makes Substring throw, and a major number above 255 makes
                // Convert.ToByte overflow.
                onWriteLog.Invoke(LogLevel.Full, "SharePoint version: " + version_str);

                // Генерируем другие Credentials на основании полученной версии
                if (version == SP_VERSION_ONLINE)
                    throw e;

                // A 401 from a server reporting a major version other than 16 is treated as
                // on-premises, so network credentials are tried instead.
                return get_net_credentials();
            } // catch (WebException e) ...
            catch (ArgumentException) // Также ловим ошибку аргумента
            {
                return get_net_credentials();
            } // catch (ArgumentException) ...
        }

        /// <summary>
        /// Возвращает списки SP-сервера
        /// </summary>
        /// <param name="url">Адрес веб-сайта, используется в ClientContext</param>
        /// <param name="creds">Учётные данные</param>
        /// <param name="onWebRequesting">Обработчик события отправки веб-запроса</param>
        /// <param name="clientCtx">Созданный клиентский контекст</param>
        /// <returns>Коллекция списков</returns>
        public static IEnumerable<SP.List> GetSPLists(String url, ICredentials creds, EventHandler<WebRequestEventArgs> onWebRequesting, out ClientContext clientCtx)
        {
            // client-side access: http://msdn.microsoft.com/en-us/library/fp179916.aspx

            clientCtx = new ClientContext(url);
            // The credentials must be assigned before ExecuteQuery, because that is the call that
            // sends the request.
            clientCtx.Credentials = creds;

            // Определим web из контекста и загружаем списки этого экземпляра
            Web web = clientCtx.Web;
            IEnumerable<SP.List> lists;

            // The handler is attached before ExecuteQuery so that it also sees the request
            // carrying this query.
            if ( onWebRequesting != null )
                clientCtx.ExecutingWebRequest += onWebRequesting;
            // LoadQuery fills the returned collection only after ExecuteQuery completes, so it
            // must not be enumerated before that call.
            lists = clientCtx.LoadQuery(web.Lists);

            // clientCtx is handed back through the out parameter and stays open; disposing it is
            // left to the caller.
            clientCtx.ExecuteQuery();

            return lists;
        } // public static IEnumerable<SP.List> GetSPLists(String url, ICredentials creds, ...) ...

        /// <summary>
        /// Получает данные для заданного списка заданного веб-сервера
        /// </summary>
        /// <param name="url">URL веб-сайта</param>
        /// <param name="listTitle">Имя списка</param>
        /// <param name="creds">Учётные данные</param>
        /// <param name="onWebRequesting">Обработчик события отправки веб-запроса</param>
        /// <param name="clientCtx">Созданный клиентский контекст</param>
        /// <returns>Таблица данных списка</returns>
        public static System.Data.DataTable GetSPListByName(String url, String listTitle, ICredentials creds, EventHandler<WebRequestEventArgs> onWebRequesting, out ClientContext clientCtx)
        {
            // client-side access: http://msdn.microsoft.com/en-us/library/fp179916.aspx

            clientCtx = new ClientContext(url);
            clientCtx.Credentials = creds;

            // Определим web из контекста и получим список этого экземпляра
            Web web = clientCtx.Web;
            // GetByTitle sends nothing by itself; a missing title shows up as an exception from
            // ExecuteQuery.
            SP.List list = web.Lists.GetByTitle(listTitle);

            if ( onWebRequesting != null )
                clientCtx.ExecutingWebRequest += onWebRequesting;
            clientCtx.Load(list);

            clientCtx.ExecuteQuery();

            return GetDataTableFromSPList(list);
        } // public static DataTable GetSPListByName(String url, String listTitle, ICredentials creds, ...) ...

        /// <summary>
        /// Проходит по таблице, вызывая делегаты для заголовков столбцов и для строк данных
        /// </summary>
        /// <param name="data">Таблица данных</param>
        /// <param name="onColumn">Действие для ячеек заголовка</param>
        /// <param name="onRow">Действие для строк данных</param>
        private static void ProcessTable(DataTable data, Action<string, int> onColumn, Action<DataRow> onRow)
        {
            // The column index passed to onColumn is zero-based and counts up in column order.
            var c = 0;
            foreach (DataColumn col in data.Columns)
                onColumn(col.Caption, c++);

            foreach (DataRow row in data.Rows)
                onRow(row);
        } // private static void ProcessTable(DataTable data, Action<string, int> onColumn, Action<DataRow> onRow) ...

        /// <summary>
        /// Сохраняет данные таблицы в Excel 2007-формат
        /// </summary>
        /// <param name="listData">Данные таблицы</param>
        /// <param name="xlsxPath">Путь к файлу</param>
        public static void SaveDataToExcelFile(DataTable listData, String xlsxPath)
        {
            var workbook = new XLWorkbook();
            // ClosedXML rejects an empty or invalid sheet name, so an unnamed DataTable can make
            // this call throw.
            var worksheet = workbook.Worksheets.Add(listData.TableName);

            var col_cnt = listData.Columns.Count;
            var row_cnt = listData.Rows.Count;

            // Первая строка - заголовки столбцов
            var firstRow = worksheet.Row(1);

            int i;
            for (i = 0; i < col_cnt; ++i)
                firstRow.Cell(i + 1).SetValue(listData.Columns[i].ColumnName);

            // Данные - со второй строки (Excel использует 1-based строки/ячейки)
            var l = 0;
            // Each worksheet row maps to data row l, so sheet row 2 holds Rows[0]. With zero data
            // rows the range runs from 2 to 1.
            foreach (var rows in worksheet.Rows(2, row_cnt + 1))
            {
                // Limiting the cells to 1..col_cnt keeps j inside the column bounds.
                var the_line = rows.Cells(1, col_cnt);

                var _the_line_style_ = the_line.Style;
                _the_line_style_.Border.SetRightBorder(XLBorderStyleValues.Thin);
                _the_line_style_.Border.SetRightBorderColor(XLColor.LightSteelBlue);

                int j = 0;
                foreach (var cell in the_line)
                    cell.SetValue(listData.Rows[l][j++]);

                ++l;
            }

            // 1, 1 - левый верхний угол, row_cnt + заголовок, col_cnt - по столбцам
            worksheet.Range(1, 1, row_cnt + 1, col_cnt).CreateTable().SetShowHeaderRow();

            // Content is sized after the table is created, so the header row is measured as well.
            worksheet.Columns(1, col_cnt).AdjustToContents();
            worksheet.Rows(1, row_cnt + 1).AdjustToContents();

            workbook.SaveAs(xlsxPath);
        } // public static void SaveDataToExcelFile(DataTable listData, String xlsxPath) ...

        /// <summary>
        /// Сохраняет данные таблицы в формат CSV
        /// </summary>
        /// <param name="listData">Данные таблицы</param>
        /// <param name="csvPath">Путь к файлу</param>
        public static void SaveDataToCsvFile(DataTable listData, String csvPath)
        {
            var col_cnt = listData.Columns.Count;

            var csv_text = new StringBuilder();

            // With 3 columns, index 2 closes its quote and then adds CRLF, while indices 0 and 1
            // only close the quote. Every field is quoted and separated by ';'.
            Action<string, int> write_cell = (cell_text, column_number) =>
            {
                // Первый элемент без отделителя ячейки
                csv_text.Append(0 < column_number ? ";\"" : "\"");
                // Экранирование кавычки внутри контента ячейки удвоением кавычки
                csv_text.Append(cell_text.Replace("\"", "\"\""));
                // Последний элемент включает конец строки, остальные - только закрывающую кавычку
                csv_text.Append(col_cnt == column_number + 1 ? "\"\r\n" : "\"");
            }; // write_cell = (cell_text, column_number) ...

            ProcessTable(listData, (column_caption, column_number) => write_cell(column_caption, column_number),
                                   row => 
                                   {
                                       // Each value is converted to text, and a DBNull value
                                       // becomes an empty string before it reaches
                                       // write_cell.
                                       for (var j = 0; j < col_cnt; ++j)
                                                   write_cell(row.IsNull(j) ? String.Empty : Convert.ToString(row[j]), j);
                                   });

            // StreamWriter writes UTF-8 without a BOM and overwrites any file already at that
            // path.
            using (var writer = new StreamWriter(csvPath))
                writer.Write(csv_text.ToString());
        } // public static void SaveDataToCsvFile(DataTable listData, String csvPath) ...

        #region Service

        /// <summary>
        /// Просмотр сообщения об ошибке
        /// </summary>
        internal static void ReportError(Exception e, string capt)
        {
            MessageBox.Show($"Message: '{e.Message}'\nMethod: '{e.TargetSite}'", capt, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        } // internal static void ReportError(Exception e, string capt) ...

        public static void SetUICulture(String langId)
        {
            // A blank or null langId selects the invariant culture, which makes resources fall
            // back to the neutral strings.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo( String.IsNullOrWhiteSpace(langId) ? "" : langId );
        } // public static void SetUICulture(String langId) ...
        #endregion
    } // public static partial class Utils ...
} // namespace SPListDb ...
