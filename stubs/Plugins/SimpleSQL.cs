// Stand-in for SimpleSQL: SimpleSQLManager hands on to sqlite-net (SQLite) over a file in
// Application.persistentDataPath. sqlite-net honours only its own attributes, so CreateTable<T>
// writes the table from SimpleSQL's PrimaryKey and Indexed itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexedAttribute : Attribute { }

    public class SimpleSQLManager : MonoBehaviour
    {
        /// <summary>The database file's name in Application.persistentDataPath.</summary>
        public string databaseFile = "data.db";
        private SQLiteConnection mDb;

        /// <summary>Opened on first use.</summary>
        private SQLiteConnection Db
        {
            get
            {
                if (mDb == null)
                {
                    Directory.CreateDirectory(Application.persistentDataPath);
                    mDb = new SQLiteConnection(Path.Combine(Application.persistentDataPath, databaseFile));
                }
                return mDb;
            }
        }

        /// <summary>Creates the table of T's public properties if missing, with its primary key and indexes.</summary>
        public void CreateTable<T>()
        {
            string table = typeof(T).Name;
            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.CanWrite).ToArray();
            IEnumerable<string> cols = props.Select(p => "\"" + p.Name + "\" " + SqlType(p.PropertyType) + (p.IsDefined(typeof(PrimaryKeyAttribute)) ? " primary key not null" : ""));
            Db.Execute("CREATE TABLE IF NOT EXISTS \"" + table + "\" (" + string.Join(", ", cols) + ")");
            foreach (PropertyInfo p in props.Where(p => p.IsDefined(typeof(IndexedAttribute))))
            {
                Db.Execute("CREATE INDEX IF NOT EXISTS \"" + table + "_" + p.Name + "\" ON \"" + table + "\" (\"" + p.Name + "\")");
            }
        }

        private static string SqlType(Type t)
        {
            if (t == typeof(string)) return "varchar";
            if (t == typeof(float) || t == typeof(double)) return "float";
            return "integer";
        }

        public int Execute(string query, params object[] args) { return Db.Execute(query, args); }

        public List<T> Query<T>(string query, params object[] args) where T : new() { return Db.Query<T>(query, args); }

        public int InsertAll(IEnumerable objects) { return Db.InsertAll(objects); }

        public void Close()
        {
            mDb?.Close();
            mDb = null;
        }

        public void Dispose() { Close(); }
    }
}
