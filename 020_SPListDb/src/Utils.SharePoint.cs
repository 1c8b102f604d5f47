using System;
using System.Data;
using System.Linq;
using Microsoft.SharePoint.Client;
using SP = Microsoft.SharePoint.Client;

namespace SPListDb
{
    public static partial class Utils
    {
        /// <summary>
        /// Загружает элементы списка SP в таблицу: столбец на каждое видимое поле, все значения строками
        /// </summary>
        /// <param name="list">Список SP, загруженный через свой контекст</param>
        /// <returns>Таблица данных; её имя - заголовок списка</returns>
        public static DataTable GetDataTableFromSPList(SP.List list)
        {
            var clientCtx = list.Context;
            FieldCollection fields = list.Fields;
            ListItemCollection items = list.GetItems(CamlQuery.CreateAllItemsQuery());
            clientCtx.Load(fields);
            clientCtx.Load(items);
            clientCtx.ExecuteQuery();

            var table = new DataTable(list.Title);
            var shownFields = fields.Where(f => !f.Hidden).ToList();
            foreach (var field in shownFields)
                table.Columns.Add(field.Title, typeof(string));

            foreach (var item in items)
                table.Rows.Add(shownFields.Select(f => Convert.ToString(item[f.InternalName])).ToArray<object>());

            return table;
        } // public static DataTable GetDataTableFromSPList(SP.List list) ...
    } // public static partial class Utils ...
} // namespace SPListDb ...
