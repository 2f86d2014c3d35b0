/*
 * Collects validated frames and reassembles payloads per data type. Add drops frames that fail
 * parsing, stores the rest, and raises NewData when a frame's number equals its count. GetData
 * joins stored payloads of one type only when their number matches the first frame's PackageCount;
 * Clear empties the store.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELRATIA
{
    class UsbPackageCollection
    {
        private List<UsbPackage> _packages = new List<UsbPackage>();

        public event NewDataEventHandler NewData;

        protected virtual void OnNewData(TypeUsbData dataType)
        {
            if(NewData != null)
            {
                NewData(this, new NewDataEventArgs(dataType));
            }
        }

        public void Add(byte[] package)
        {
            UsbPackage tmpPackage = new UsbPackage(package);

            if(!tmpPackage.IsCorrect)
            {
                return;
            }

            _packages.Add(tmpPackage);

            if(tmpPackage.PackageNum == tmpPackage.PackageCount)
            {
                OnNewData(tmpPackage.DataType);
            }
        }

        public List<byte> GetData(TypeUsbData dataType)
        {
            List<byte> tmpData = new List<byte>();
            List<UsbPackage> tmpListPackages = _packages.Where(p => p.DataType == dataType).ToList();

            if(tmpListPackages.Count > 0)
            {
                int count = tmpListPackages[0].PackageCount;
                // Frames are joined in arrival order, not by PackageNum; e.g. a fourth stored
                // frame against PackageCount 3 yields an empty list.
                if (tmpListPackages.Count == count)
                {
                    foreach (UsbPackage tmpPackage in tmpListPackages)
                    {
                        tmpData.AddRange(tmpPackage.DataPackage);
                    }
                }
            }
            
            return tmpData;
        }

        public void Clear()
        {
            _packages.Clear();
        }
    }
}
