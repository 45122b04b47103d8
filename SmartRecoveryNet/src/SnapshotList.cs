/*
 * Mirrors the engine's recovery point collection as a list of Snapshot objects. Construction
 * stores the RePoint and fills the list. Refresh clears and rebuilds it by reading each entry's
 * key and asking RePoint for that key's name, detail and date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Refetched;

namespace SmartRecoveryNet
{
    public class SnapshotList : List<Snapshot>, INotifyPropertyChanged
    {
        private RePoint _rePoint;
        public event PropertyChangedEventHandler PropertyChanged;

        public SnapshotList(RePoint rePoint)
        {
            _rePoint = rePoint;
            Refresh();
        }

        /// <summary>
        /// The list is empty between Clear and the end of the loop; a COM call that fails midway
        /// leaves it partly filled.
        /// </summary>
        public void Refresh()
        {
            this.Clear();
            for (int i = 0; i < _rePoint.Count;i++)
            {
                REF_REPOINT refRePoint = _rePoint[i];

                Snapshot snapshot = new Snapshot(refRePoint.key,
                    _rePoint.QueryName(refRePoint.key).ToString(),
                        _rePoint.QueryDetail(refRePoint.key).ToString(),
                            _rePoint.QueryDate(refRePoint.key));
                this.Add(snapshot);
            }
        }


        /// <summary>
        /// Decodes as UTF-8 and drops every NUL character; the sbyte and short overloads cast each
        /// element to byte first, so a short keeps only its low 8 bits.
        /// </summary>
        private string CByteArrayToString(byte[] byteData)
        {
            return Encoding.UTF8.GetString(byteData).Replace("\0", string.Empty);
        }
        private string CByteArrayToString(sbyte[] source)
        {
            return CByteArrayToString(Array.ConvertAll(source, b => (byte)b));
        }
        private string CByteArrayToString(short[] source)
        {
            return CByteArrayToString(Array.ConvertAll(source, b => (byte)b));
        }
    }
}
