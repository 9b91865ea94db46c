// Stand-in for android.database.Cursor and MatrixCursor: rows of named columns read one row at a
// time, as a query to a system service (DownloadManager) answers.
using System;
using System.Collections.Generic;

namespace Android.Database
{
    public interface ICursor : IDisposable
    {

        bool MoveToFirst();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();
        private int _position = -1;
        private bool _closed;

        public MatrixCursor(string[] columnNames)
        {
            _columns = columnNames;
        }

        public void AddRow(object[] columnValues)
        {
            if (columnValues.Length != _columns.Length)
                throw new Java.Lang.IllegalArgumentException($"columnNames.length = {_columns.Length}, columnValues.length = {columnValues.Length}");
            _rows.Add(columnValues);
        }

        public bool MoveToFirst()
        {
            CheckOpen();
            _position = 0;
            return _rows.Count > 0;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();

        public void Close()
        {
            _closed = true;
        }

        private object Value(int columnIndex)
        {
            CheckOpen();
            if (_position < 0 || _position >= _rows.Count)
                throw new CursorIndexOutOfBoundsException($"Index {_position} requested, with a size of {_rows.Count}");
            // A column index outside the row, such as -1 from GetColumnIndex for an unknown name,
            // throws .NET's IndexOutOfRangeException here. Android's MatrixCursor throws
            // CursorIndexOutOfBoundsException instead.
            return _rows[_position][columnIndex];
        }

        private void CheckOpen()
        {
            if (_closed)
                throw new Java.Lang.IllegalStateException("Cannot perform this operation because the cursor is closed.");
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }

    public class CursorIndexOutOfBoundsException : Java.Lang.RuntimeException
    {
        public CursorIndexOutOfBoundsException(string message) : base(message)
        {
        }
    }
}
