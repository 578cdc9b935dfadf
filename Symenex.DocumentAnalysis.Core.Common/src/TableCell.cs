/*
 * Describes where a token sits in a table: table id and caption, row and column, header flag,
 * control-character flag and the cell's row column count. A nested table is shown by ParentCell,
 * which points to the enclosing cell, so cells form a chain up to the outermost table. The Table
 * class in Tables.cs reads Row, Column, HeaderRow and RowColumnCount when grouping tokens. Dispose
 * only drops the parent link.
 */
using System;
using System.Runtime.Serialization;

namespace Symenex.DocumentAnalysis.Core.Common
{
    [DataContract(Namespace = "http://www.symenex.com/2015/shared")]
    public class TableCell : IDisposable
    {
        [DataMember(EmitDefaultValue = false)]
        public bool ControlCharacter { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public string TableId { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public string TableCaption { get; set; }
        /// <summary>
        /// Row 0 and column 0 equal the default, so they are left out of the serialized form and
        /// come back as 0 when read.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int Row { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public int Column { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public bool HeaderRow { get; private set; }
        [DataMember(EmitDefaultValue = false)]
        public TableCell ParentCell { get; private set; }
        /// <summary>
        /// Set after construction, and ToString shows it only when it is above zero.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int RowColumnCount { get; set; }

        public TableCell(TableCell parentCell, bool headerRow, string tableId, string tableCaption, int row, int column) {
            ParentCell = parentCell;
            TableId = tableId;
            Row = row;
            Column = column;
            HeaderRow = headerRow;
            TableCaption = tableCaption;
        }

        /// <summary>
        /// The only constructor that sets ControlCharacter; the other leaves it false.
        /// </summary>
        public TableCell(TableCell parentCell, bool headerRow, string tableId, string tableCaption, int row, int column,
            bool controlCharacter) : this(parentCell, headerRow, tableId, tableCaption, row, column)
        {
            ControlCharacter = controlCharacter;
        }

        public void Dispose()
        {
            ParentCell = null;
        }
        public override string ToString()
        {
            // The placeholders are numbered out of argument order, so the output reads id,
            // caption, row, column, header.
            var result = string.Format("Id:{0}, Cap:{3}, R:{1}, C:{2}, H:{4}", TableId, Row, Column, TableCaption,
                HeaderRow);
            if (RowColumnCount > 0)
                result += $", {nameof(RowColumnCount)}: {RowColumnCount}";
            if (ControlCharacter)
                result += ", ControlChar";
            // The parent's own ToString is appended, so a chain of nested cells prints every
            // level, outermost last.
            if (ParentCell != null)
                result += $", Has Parent: {ParentCell}";
            return result;
        }
    }
}
