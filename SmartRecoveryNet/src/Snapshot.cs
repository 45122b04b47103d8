/*
 * Holds one recovery point's key, name, description and date, all fixed at construction and
 * exposed read-only. The string-date constructor parses with DateTime.Parse under the current
 * culture and throws FormatException on text it cannot read.
 */
using System;
using System.ComponentModel;
using Refetched;


namespace SmartRecoveryNet
{
    public class Snapshot
    {
        #region Private Members

        private int _key;

        private string _name;

        private string _description;

        private DateTime _date;

        #endregion

        #region Public Properties

        public int Key
        {
            get { return _key; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
        }

        public DateTime Date
        {
            get { return _date; }
        }

        #endregion

        public Snapshot(int key, string name, string description, string date)
            : this(key, name, description, DateTime.Parse(date))
        {
        }

        /// <summary>
        /// Stores the values as given; a null name or description stays null.
        /// </summary>
        public Snapshot(int key, string name, string description, DateTime date)
        {
            _key = key;
            _name = name;
            _description = description;
            _date = date;
        }
    }
}
