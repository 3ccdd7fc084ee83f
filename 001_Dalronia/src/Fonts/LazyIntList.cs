/*
 * Holds a list of small integers that is read from a stream only when it is first used. Every
 * public operation first calls loadData, which runs Load once. Load reads a flag byte and then
 * either raw bytes or run-length ranges. Edits keep the element count in step with the list and
 * set a flag that callers can read. Save always writes the unpacked form.
 */
using System;
using System.IO;
using System.Collections;

namespace Dalronia.Fonts {

  internal class LazyIntList {
    private Stream dataStream;
    private int dataSize;
    private bool isLoaded = true; 
    private bool isModified = true;
    private ArrayList arr = new ArrayList();

    /// <summary>
    /// Both flags are cleared here so that the stream is read on first access rather than at
    /// construction.
    /// </summary>
    public LazyIntList(Stream dataStream, int dataSize) {
      this.dataStream = dataStream;
      this.dataSize = dataSize;
      isLoaded = false;
      isModified = false;
    }

    public int Get(int index) {
      loadData();
      if (index < dataSize) {
        return (int)arr[index];
      }
      else {
        return 0;
      }
    }

    public bool SetValue(int index, int item) {
      loadData();
      if (index >= dataSize) {
        return false;
      }
      isModified = true;
      arr[index] = item;
      return true;
    }

    public void Add(int item) {
      loadData();
      isModified = true;
      arr.Add(item);
      dataSize++;
    }

    /// <summary>
    /// An index equal to the count is rejected, so adding to the end has to go through Add.
    /// </summary>
    public bool Insert(int index, int item) {
      loadData();
      if (dataSize <= index) {
        return false;
      }
      isModified = true;
      arr.Insert(index, item);
      dataSize++;
      return true;
    }

    public bool RemoveAt(int index) {
      loadData();
      isModified = true;
      if (index >= dataSize) {
        return false;
      }
      arr.RemoveAt(index);
      dataSize--;
      return true;
    }

    /// <summary>
    /// Writes a zero flag byte, which Load treats as unpacked, then one byte per value;
    /// Convert.ToByte throws for any value outside 0 to 255.
    /// </summary>
    public void Save(Stream outStream) {
      loadData();
      byte[] bytes = new byte[dataSize + 1];
      for (int i = 0; i < dataSize; i++) {
        bytes[i + 1] = Convert.ToByte((int)arr[i]);
      }
      outStream.Write(bytes, 0, dataSize + 1);
    }

    private void Load() {
      dataStream.Seek(0, SeekOrigin.Begin);
      int isPackedData = dataStream.ReadByte();
      if (isPackedData == 0) {
        byte[] dataBuffer = new byte[dataSize];
        dataStream.Read(dataBuffer, 0, dataSize);
        for (int i = 0; i < dataSize; i++) {
          arr.Add((int)dataBuffer[i]);
        }
      }
      else {
        // The packed layout is a range count, a start size, the first value, then three-byte
        // records of an end size and the next value. For example, start 0, value 5, record (3, 7)
        // and dataSize 5 give 5,5,5,7,7.
        int rangesCount = (int)StreamReader.ReadUInt16(dataStream);
        int lastSize = (int)StreamReader.ReadUInt16(dataStream);
        int currSize;
        int lastData = dataStream.ReadByte();
        byte[] rangesData = new byte[(rangesCount - 1) * 3];
        dataStream.Read(rangesData, 0, (rangesCount - 1) * 3);
        for (int i = 0; i < rangesCount - 1; i++) {
          currSize = (int)StreamReader.ReadUInt16(rangesData, i * 3);
          for (int j = 0; j < currSize - lastSize; j++) {
            arr.Add(lastData);
          }
          lastData = rangesData[i * 3 + 2];
          lastSize = currSize;
        }
        // The last run fills the list up to dataSize.
        for (int i = 0; i < dataSize - lastSize; i++) {
          arr.Add(lastData);
        }
      }
    }

    private void loadData() {
      if (!isLoaded) {
        Load();
        isLoaded = true;
      }
    }

    public bool IsModified {
      get {
        return isModified;
      }
    }
  }
}
