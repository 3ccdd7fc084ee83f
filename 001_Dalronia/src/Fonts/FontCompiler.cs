using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Класс инкапсулирует запись таблицы name
	/// </summary>
	class NameRecord
	{
		public int PlatformId;
		public int EncodingId;
		public int LanguageId;
		public int NameIdentifier;

		public string value = "";

		public NameRecord()
		{
		}

		public NameRecord(NameRecord source)
		{
			PlatformId = source.PlatformId;
			EncodingId = source.EncodingId;
			LanguageId = source.LanguageId;
			NameIdentifier = source.NameIdentifier;
			value = source.value;
		}

		public NameRecord(int nameId, int platformId, int encodingId, int languageId, string text)
		{
			PlatformId = platformId;
			EncodingId = encodingId;
			LanguageId = languageId;
			NameIdentifier = nameId;
			value = text;
		}
	}

	/// <summary>
	/// Класс инкапсулирует таблицу name шрифта
	/// </summary>
	class NameTable
	{
		public enum NameId
		{
			Copyright = 0,
			FontFamily = 1,
			FontSubfamily = 2,
			UniqueId = 3,
			FullName = 4,
			Version = 5,
			PostScriptName = 6,
			Trademark = 7,
			Manufacturer = 8,
			Designer = 9,
			Description = 10,
			VendorUrl = 11,
			DesignerUrl = 12,
			License = 13,
			LicenseUrl = 14,
			TypographicFamily = 16,
			TypographicSubfamily = 17,
			CompatibleFullName = 18,
			SampleText = 19
		}
		private System.Collections.ArrayList
			records = new System.Collections.ArrayList();

		public int Count
		{
			get { return records.Count; }
		}

		public NameTable()
		{
		}

		public NameTable(System.IO.Stream stream)
		{
			if (stream == null) return;
			// The first field (format) is skipped; the record count and string storage offset
			// follow it.
			stream.Position = 2;
			int recordCount = (int)StreamReader.ReadUInt16(stream);
			int storageOffset = (int)StreamReader.ReadUInt16(stream);
			byte[] buffer = new byte[12];
			for (int i = 0; i < recordCount; i++)
			{
				NameRecord record = new NameRecord();
				stream.Read(buffer, 0, 12);
				record.PlatformId = (int)StreamReader.ReadUInt16(buffer);
				record.EncodingId = (int)StreamReader.ReadUInt16(buffer, 2);
				record.LanguageId = (int)StreamReader.ReadUInt16(buffer, 4);
				record.NameIdentifier = (int)StreamReader.ReadUInt16(buffer, 6);
				int length = (int)StreamReader.ReadUInt16(buffer, 8);
				int offset = (int)StreamReader.ReadUInt16(buffer, 10);
				int position = (int)stream.Position;
				// A record whose string starts past the table keeps an empty value but is still
				// added.
				if (storageOffset + offset >= stream.Length)
				{
					WarningHandler.Instance().RaiseWarning(275, "Position of the name record nameID=" + record.NameIdentifier.ToString() + " platformID=" + record.PlatformId.ToString() +
						" specificID=" + record.EncodingId.ToString() + " languageID=" + record.LanguageId.ToString() + " value is out of 'name' table length.", false);
				}
				else
				{
					// A string that runs past the end only raises a warning; the read then returns
					// fewer bytes and the rest of data stays zero.
					if (storageOffset + offset + length > stream.Length)
					{
						WarningHandler.Instance().RaiseWarning(275, "Length of the name record nameID=" + record.NameIdentifier.ToString() + " platformID=" + record.PlatformId.ToString() +
							" specificID=" + record.EncodingId.ToString() + " languageID=" + record.LanguageId.ToString() + " value is out of 'name' table length.", false);
					}

					stream.Position = storageOffset + offset;
					byte[] data = new byte[length];
					stream.Read(data, 0, length);
					// Platforms 0 and 3 store UTF-16 big-endian; the bytes are swapped pairwise so
					// Encoding.Unicode (little-endian) can decode them.
					if (record.PlatformId == 0 || record.PlatformId == 3)
					{
						System.Text.Encoding unicode = null;
						unicode = System.Text.Encoding.Unicode;
						for (int j = 0; j < length / 2; j++)
						{
							byte b = data[2 * j];
							data[2 * j] = data[2 * j + 1];
							data[2 * j + 1] = b;
						}
						record.value = unicode.GetString(data);
					}
					else
						record.value = Dalronia.Core.CodecUtils.GetString(data, 0, length);
				}
				records.Add(record);
				// The position is restored to the next 12-byte record header after the jump into
				// string storage.
				stream.Position = position;
			}
		}

		public void Save(System.IO.Stream stream)
		{
			StreamWriter.WriteInt16(stream, 0);// format
			StreamWriter.WriteUInt16(stream, (uint)Count);// nameRecords
			// The strings start right after the 6-byte header and the 12-byte records. Example: 4
			// records give offset 54.
			StreamWriter.WriteUInt16(stream, (uint)(6 + 12 * Count)); // offset

			//sort records
			for (int i = 0; i < Count - 1; i++)
			{
				for (int j = 0; j < Count - 1 - i; j++)
				{
					if ((records[j] as NameRecord).PlatformId > (records[j + 1] as NameRecord).PlatformId)
					{
						object temp = records[j];
						records[j] = records[j + 1];
						records[j + 1] = temp;
					}
					else if ((records[j] as NameRecord).PlatformId == (records[j + 1] as NameRecord).PlatformId && (records[j] as NameRecord).EncodingId > (records[j + 1] as NameRecord).EncodingId)
					{
						object temp = records[j];
						records[j] = records[j + 1];
						records[j + 1] = temp;
					}
					else if ((records[j] as NameRecord).PlatformId == (records[j + 1] as NameRecord).PlatformId && (records[j] as NameRecord).EncodingId == (records[j + 1] as NameRecord).EncodingId && (records[j] as NameRecord).LanguageId > (records[j + 1] as NameRecord).LanguageId)
					{
						object temp = records[j];
						records[j] = records[j + 1];
						records[j + 1] = temp;
					}
					else if ((records[j] as NameRecord).PlatformId == (records[j + 1] as NameRecord).PlatformId && (records[j] as NameRecord).EncodingId == (records[j + 1] as NameRecord).EncodingId && (records[j] as NameRecord).LanguageId == (records[j + 1] as NameRecord).LanguageId
						&& (records[j] as NameRecord).NameIdentifier > (records[j + 1] as NameRecord).NameIdentifier)
					{
						object temp = records[j];
						records[j] = records[j + 1];
						records[j + 1] = temp;
					}
				}
			}

			NameRecord record;
			System.IO.MemoryStream storage = new System.IO.MemoryStream();
			int[] offsets = new int[Count];

			for (int i = 0; i < Count; i++) offsets[i] = -1;

			System.Text.Encoding unicode = System.Text.Encoding.Unicode;
			byte[] data = null;
			for (int i = 0; i < Count; i++)
			{
				record = records[i] as NameRecord;
				StreamWriter.WriteInt16(stream, record.PlatformId);
				StreamWriter.WriteInt16(stream, record.EncodingId);
				StreamWriter.WriteInt16(stream, record.LanguageId);
				StreamWriter.WriteInt16(stream, record.NameIdentifier);

				if (record.PlatformId == 3 || record.PlatformId == 0)
				{
					data = unicode.GetBytes(record.value);
					// The swap loop runs over value.Length characters, which is the UTF-16 unit
					// count, so every pair of bytes is swapped to big-endian.
					for (int k = 0; k < record.value.Length; k++)
					{
						Byte b = data[2 * k];
						data[2 * k] = data[2 * k + 1];
						data[2 * k + 1] = b;
					}
				}
				else
					data = Dalronia.Core.CodecUtils.GetBytes(record.value);

				// Records with equal text, platform and language share one copy in storage.
				// Records given a shared offset skip writing, but they still write their own byte
				// length.
				if (offsets[i] < 0)
				{
					offsets[i] = (Int32)storage.Length;
					storage.Write(data, 0, data.Length);
					for (int k = i + 1; k < Count; k++)
					{
						if ((records[i] as NameRecord).value == (records[k] as NameRecord).value &&
							(records[i] as NameRecord).PlatformId == (records[k] as NameRecord).PlatformId &&
							(records[i] as NameRecord).LanguageId == (records[k] as NameRecord).LanguageId)
						{
							offsets[k] = offsets[i];
						}

					}
				}
				StreamWriter.WriteInt16(stream, data.Length);// string length
				// Offsets are written as 16 bits, so storage past 65535 bytes does not fit.
				StreamWriter.WriteUInt16(stream, (uint)offsets[i]);// string offset
			}
			// The records must all be written before the storage, because the storage offset in
			// the header assumes it follows the last record.
			int arrayLen = (int)storage.Length;
			byte[] storageBytes = new byte[arrayLen];
			storage.Position = 0;
			storage.Read(storageBytes, 0, arrayLen);
			stream.Write(storageBytes, 0, arrayLen);
		}

		public NameRecord Get(int index)
		{
			// Only the upper bound is checked; a negative index is passed on to the list.
			if (index < Count) return records[index] as NameRecord;
			else return null;
		}

		public string GetValue(int index)
		{
			if (index < Count) return (records[index] as NameRecord).value;
			else return "";
		}

		/// <summary>
		/// Поиск записи в таблице name по параметрам
		/// </summary>
		/// <param name="nameId">NameID записи для поиска</param>
		/// <param name="mask">Маска параметров, по которым производится поиск</param>
		/// <returns></returns>
		public int FindRecordIndex(int nameId, int mask, ref int platformId, ref int encodingId, ref int languageId)
		{
			for (int i = 0; i < Count; i++)
			{
				NameRecord record = records[i] as NameRecord;
				if (record.NameIdentifier == nameId)
				{
					if (record.PlatformId == platformId || (mask & 1) == 0)
					{
						if (record.EncodingId == encodingId || (mask & 2) == 0)
						{
							if (record.LanguageId == languageId || (mask & 4) == 0)
							{
								platformId = record.PlatformId;
								encodingId = record.EncodingId;
								languageId = record.LanguageId;
								return i;
							}
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Поиск записи в таблице name по параметрам
		/// </summary>
		/// <param name="sample">Запись</param>
		/// <param name="mask">Маска параметров, по которым производится поиск</param>
		/// <returns></returns>
		public NameRecord FindRecord(NameRecord sample, int mask)
		{
			for (int i = 0; i < Count; i++)
			{
				NameRecord record = records[i] as NameRecord;
				if (record.NameIdentifier == sample.NameIdentifier)
				{
					if (record.PlatformId == sample.PlatformId
						|| (mask & 1) == 0)
					{
						if (record.EncodingId == sample.EncodingId
							|| (mask & 2) == 0)
						{
							if (record.LanguageId == sample.LanguageId
								|| (mask & 4) == 0)
							{
								return record;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Поиск индекса записи в таблице name по параметрам
		/// </summary>
		/// <param name="sample">Экземпляр записи, по параметрам которой производится поиск</param>
		/// <param name="mask">Маска параметров, по которым производится поиск</param>
		/// <returns></returns>
		public int IndexOfRecord(NameRecord sample, int mask)
		{
			for (int i = 0; i < Count; i++)
			{
				NameRecord record = records[i] as NameRecord;
				if (record.NameIdentifier == sample.NameIdentifier)
				{
					if (record.PlatformId == sample.PlatformId
						|| (mask & 1) == 0)
					{
						if (record.EncodingId == sample.EncodingId
							|| (mask & 2) == 0)
						{
							if (record.LanguageId == sample.LanguageId
								|| (mask & 4) == 0)
							{
								return i;
							}
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Добавляет запись в таблицу
		/// </summary>
		/// <param name="record">Запись, которую необходимо добавить</param>
		/// <returns></returns>
		public NameRecord AddRecord(NameRecord record)
		{
			// Mask 255 matches on all IDs, so a record with the same four IDs is replaced in
			// place, not duplicated.
			NameRecord existing = FindRecord(record, 255);
			if (existing == null) { records.Add(record); return record; }
			else
			{
				records[records.IndexOf(existing)] = record;
				return record;
			}
		}

		/// <summary>
		/// Добавляет параметризованную запись в таблицу
		/// </summary>
		/// <param name="nameId">nameID записи</param>
		/// <param name="platformId">PlatformID записи</param>
		/// <param name="encodingId">encodingID записи</param>
		/// <param name="languageId">languageID записи</param>
		/// <param name="text">Значение записи</param>
		/// <returns></returns>
		public NameRecord AddRecordValues(int nameId, int platformId, int encodingId, int languageId, string text)
		{
			NameRecord record = new NameRecord();
			record.NameIdentifier = nameId;
			record.PlatformId = platformId;
			record.EncodingId = encodingId;
			record.LanguageId = languageId;
			record.value = text;
			NameRecord existing = FindRecord(record, 255);
			if (existing == null) { records.Add(record); return record; }
			else
			{
				records[records.IndexOf(existing)] = record;
				return record;
			}
		}

		/// <summary>
		/// Удаляет запись в таблице name по указанному индексу
		/// </summary>
		/// <param name="index">Номер записи, которую необходимо удалить</param>
		public void RemoveRecordAt(int index)
		{
			if (index < Count)
			{
				records.RemoveAt(index);
			}
		}

		/// <summary>
		/// Удаление записи в таблице name по параметрам
		/// </summary>
		/// <param name="nameId">NameID записи для удаления</param>
		/// <param name="platformId">PlatformID записи для удаления</param>
		/// <param name="encodingId">encodingID записи для удаления</param>
		/// <param name="languageId">languageID записи для удаления</param>
		/// <returns></returns>
		public void RemoveRecordByIds(int nameId, int platformId, int encodingId, int languageId)
		{
			int index = FindRecordIndex(nameId, 255, ref platformId, ref encodingId, ref languageId);
			if (index != -1)
				records.RemoveAt(index);
		}

		/// <summary>
		/// Удаление записи в таблице name по параметрам
		/// </summary>
		/// <param name="sample">Запись, аналогичную которой необходимо удалить</param>
		/// <returns></returns>
		public void RemoveRecord(NameRecord sample)
		{
			NameRecord existing = FindRecord(sample, 255);
			if (existing != null) { records.Remove(existing); return; }
		}

		/// <summary>
		/// Изменяет платформу и кодировку записей, соответствующих параметрам
		/// </summary>
		/// <param name="sourcePlatformId">Требуемый platformID записей, которые необходимо изменить</param>
		/// <param name="sourceEncodingId">Требуемый encodingID записей, которые необходимо изменить</param>
		/// <param name="languageId">Требуемый languageID записей, которые необходимо изменить</param>
		/// <param name="platformId">Новый platformID записей</param>
		/// <param name="encodingId">Новый encodingID записей</param>
		/// <returns></returns>
		public int Convert(int sourcePlatformId, int sourceEncodingId, int languageId, int platformId, int encodingId)
		{
			// Mode 1 keeps the value as is, since values are held decoded, and mode 2 strips
			// leading zero characters. Example in mode 1: "Ab" stays "Ab".
			int count = 0;
			int mode = 0;
			if (sourcePlatformId == 0 || sourcePlatformId == 1)
			{
				if (platformId == 3)
				{
					//0,0,*->3,x,0 значения записей уже декодированы и не изменяются
					mode = 1;
				}
			}
			if (platformId == 0 || platformId == 1)
			{
				if (sourcePlatformId == 3)
				{
					//3,0,*->0,x,0 удалить ведущий символ 0 в значениях записей
					mode = 2;
				}
			}

			for (int i = 0; i < Count; i++)
			{
				NameRecord record = records[i] as NameRecord;

				// Only records with matching platform, encoding and language are changed; the
				// return value counts them.
				if (record.PlatformId == sourcePlatformId && record.EncodingId == sourceEncodingId && record.LanguageId == languageId)
				{
					count++;
					record.PlatformId = platformId;
					record.EncodingId = encodingId;
					if (mode != 0)
					{
						if (mode == 2)
						{
							// Only leading zeros are removed; zeros inside the value are kept.
							while (record.value.Length > 0 && record.value[0] == '\x0000')
							{
								record.value = record.value.Remove(0, 1);
							}
						}
						else if (mode == 1)
						{
							string converted = "";

							for (int j = 0; j < record.value.Length; j++)
							{
								converted = converted + record.value.Substring(j, 1);
							}
							record.value = converted;
						}
					}
				}
			}
			return count;
		}
	}

	namespace Programs {
	/// <summary>
	/// Класс инкапсулирует таблицу head шрифта
	/// </summary>
	class HeadTable
	{
		public int VersionMajor;

		public int VersionMinor;

		public int FontRevision;

		public int XMin;

		public int YMin;

		public int LowestRecPpem;

		public int UnitsPerEm = 1;

		public int MacStyle;

		public int IndexToLocFormat;

		public int GlyphDataFormat;

		public int ChecksumAdjustment;

		/// <summary>
		/// Создание экземпляра таблицы заголовка из потока входных данных
		/// </summary>
		/// <param name="stream">Входной поток, из которого считываются данные для создания экземпляра</param>
		public HeadTable(System.IO.Stream stream)
		{
			// The first 4 bytes (version) are skipped; the fields are read from a 32-byte block at
			// offset 4. The field at offset 30 is read as GlyphDataFormat.
			stream.Position = 4;
			byte[] buffer = new byte[32];
			stream.Read(buffer, 0, 32);
			VersionMajor = StreamReader.ReadInt16(buffer);
			VersionMinor = StreamReader.ReadInt16(buffer, 2);
			FontRevision = StreamReader.ReadInt16(buffer, 4);
			ChecksumAdjustment = (int)StreamReader.ReadUInt16(buffer, 6);
			XMin = StreamReader.ReadInt16(buffer, 8);
			YMin = StreamReader.ReadInt16(buffer, 10);
			LowestRecPpem = StreamReader.ReadInt16(buffer, 12);
			UnitsPerEm = StreamReader.ReadInt16(buffer, 14);
			MacStyle = StreamReader.ReadInt16(buffer, 16);
			IndexToLocFormat = StreamReader.ReadInt16(buffer, 18);
			GlyphDataFormat = (int)StreamReader.ReadUInt16(buffer, 30);
		}

		/// <summary>
		/// Создание экземпляра таблицы заголовка, установка дефолтных значений
		/// </summary>
		public HeadTable()
		{
		}

		/// <summary>
		/// Записывает таблицу в выходной поток
		/// </summary>
		/// <param name="stream">Выходной поток, в который записывается таблица</param>
		public void Save(System.IO.Stream stream)
		{
			// A version of 1.0 is always written first and the fields follow. The 10 zero bytes
			// keep GlyphDataFormat at the same offset it was read from.
			StreamWriter.WriteReal(stream, 1.0);
			StreamWriter.WriteInt16(stream, VersionMajor);
			StreamWriter.WriteInt16(stream, VersionMinor);
			StreamWriter.WriteInt16(stream, FontRevision);
			StreamWriter.WriteUInt16(stream, (uint)ChecksumAdjustment);
			StreamWriter.WriteInt16(stream, XMin);
			StreamWriter.WriteInt16(stream, YMin);
			StreamWriter.WriteInt16(stream, LowestRecPpem);
			StreamWriter.WriteInt16(stream, UnitsPerEm);
			StreamWriter.WriteInt16(stream, MacStyle);
			StreamWriter.WriteInt16(stream, IndexToLocFormat);
			byte[] _bytes = new byte[10];
			stream.Write(_bytes, 0, 10);
			StreamWriter.WriteUInt16(stream, (uint)GlyphDataFormat);
		}
	}

	/// <summary>
	/// Класс инкапсулирует таблицу maxp шрифта
	/// </summary>
	class MaxpTable
	{
		public int NumGlyphs;
		public int MaxPoints;
		public int MaxContours;
		public int MaxCompositePoints;
		public int MaxCompositeContours;
		public int MaxZones;
		public int MaxTwilightPoints;
		public int MaxStorage;
		public int MaxFunctionDefs;
		public int MaxInstructionDefs;
		public int MaxStackElements;
		public int MaxSizeOfInstructions;
		public int MaxComponentElements;
		public int MaxComponentDepth;
		public Double Version = 1.0;

		/// <summary>
		/// Создание экземпляра таблицы maxp из потока входных данных
		/// </summary>
		/// <param name="stream">Входной поток, из которого считываются данные для создания экземпляра</param>
		public MaxpTable(System.IO.Stream stream)
		{
			if (stream == null) return;
			stream.Seek(0, System.IO.SeekOrigin.Begin);
			byte[] buffer = new byte[32];
			stream.Read(buffer, 0, 32);
			// The maxp version is read as fixed point; at 0.5 only the glyph count follows.
			Version = StreamReader.ReadFixed(buffer);
			NumGlyphs = (int)StreamReader.ReadUInt16(buffer, 4);
			MaxPoints = (int)StreamReader.ReadUInt16(buffer, 6);
			MaxContours = (int)StreamReader.ReadUInt16(buffer, 8);
			MaxCompositePoints = (int)StreamReader.ReadUInt16(buffer, 10);
			MaxCompositeContours = (int)StreamReader.ReadUInt16(buffer, 12);
			MaxZones = (int)StreamReader.ReadUInt16(buffer, 14);
			MaxTwilightPoints = (int)StreamReader.ReadUInt16(buffer, 16);
			MaxStorage = (int)StreamReader.ReadUInt16(buffer, 18);
			MaxFunctionDefs = (int)StreamReader.ReadUInt16(buffer, 20);
			MaxInstructionDefs = (int)StreamReader.ReadUInt16(buffer, 22);
			MaxStackElements = (int)StreamReader.ReadUInt16(buffer, 24);
			MaxSizeOfInstructions = (int)StreamReader.ReadUInt16(buffer, 26);
			MaxComponentElements = (int)StreamReader.ReadUInt16(buffer, 28);
			MaxComponentDepth = (int)StreamReader.ReadUInt16(buffer, 30);
		}

		/// <summary>
		/// Создание экземпляра таблицы maxp, установка дефолтных значений
		/// </summary>
		public MaxpTable()
		{
		}

		/// <summary>
		/// Записывает таблицу в выходной поток
		/// </summary>
		/// <param name="stream">Выходной поток, в который записывается таблица</param>
		public void Save(System.IO.Stream stream)
		{
			StreamWriter.WriteReal(stream, (float)Version);
			StreamWriter.WriteUInt16(stream, (uint)NumGlyphs);
			// Version 0.5 tables end after the glyph count; all other versions write the full set
			// of limits.
			if (Version == 0.5) return;
			StreamWriter.WriteUInt16(stream, (uint)MaxPoints);
			StreamWriter.WriteUInt16(stream, (uint)MaxContours);
			StreamWriter.WriteUInt16(stream, (uint)MaxCompositePoints);
			StreamWriter.WriteUInt16(stream, (uint)MaxCompositeContours);
			StreamWriter.WriteUInt16(stream, (uint)MaxZones);
			StreamWriter.WriteUInt16(stream, (uint)MaxTwilightPoints);
			StreamWriter.WriteUInt16(stream, (uint)MaxStorage);
			StreamWriter.WriteUInt16(stream, (uint)MaxFunctionDefs);
			StreamWriter.WriteUInt16(stream, (uint)MaxInstructionDefs);
			StreamWriter.WriteUInt16(stream, (uint)MaxStackElements);
			StreamWriter.WriteUInt16(stream, (uint)MaxSizeOfInstructions);
			StreamWriter.WriteUInt16(stream, (uint)MaxComponentElements);
			StreamWriter.WriteUInt16(stream, (uint)MaxComponentDepth);
		}
	}

	/// <summary>
	/// Класс инкапсулирует таблицу post шрифта
	/// </summary>
	class PostTable
	{
		public double ItalicAngle;
		public int UnderlinePosition;
		public int UnderlineThickness;
		public int FixedPitch;

		public int MinMemType42;
		public int MaxMemType42;
		public int MinMemType1;
		public int MaxMemType1;

		/// <summary>
		/// Логическая хранит истину в том случае, если ни один из символов не назван
		/// </summary>
		private bool glyphsUnnamed = false;

		/// <summary>
		/// Номер, соответствующий количество записей назначения имен символам шрифта
		/// </summary>
		private int nameCount = 0;
		public int GlyphCount
		{
			get
			{
				return nameCount;
			}
		}

		/// <summary>
		/// Флаг наличия изменений в таблице для необходимости ее сохранения (сериализации) 
		/// </summary>
		private bool modified = false;
		public bool IsModified
		{
			get
			{
				return modified;
			}
			set
			{
				modified = value;
			}
		}

		private System.Collections.ArrayList
			names = new System.Collections.ArrayList();

		/// <summary>
		/// Создание экземпляра таблицы post из потока входных данных
		/// </summary>
		/// <param name="stream">Входной поток, из которого считываются данные</param>
		public PostTable(System.IO.Stream stream)
		{
			if (stream == null) return;

			glyphsUnnamed = false;
			stream.Position = 0;
			byte[] buffer = new byte[32];
			stream.Read(buffer, 0, 32);
			Double version = StreamReader.ReadFixed(buffer, 0);
			ItalicAngle = StreamReader.ReadFixed(buffer, 4);
			UnderlinePosition = StreamReader.ReadInt16(buffer, 8);
			UnderlineThickness = StreamReader.ReadInt16(buffer, 10);
			FixedPitch = StreamReader.ReadInt32(buffer, 12);
			MinMemType42 = StreamReader.ReadInt32(buffer, 16);
			MaxMemType42 = StreamReader.ReadInt32(buffer, 20);
			MinMemType1 = StreamReader.ReadInt32(buffer, 24);
			MaxMemType1 = StreamReader.ReadInt32(buffer, 28);

			nameCount = 0;
			// The version is compared exactly as a fixed-point value; any other value ends in the
			// exception below.
			if (version == 3.0)
			{
				glyphsUnnamed = true;
				return;
			}
			if (version == 1.0)
			{
				for (int i = 0; i < 258; i++) names.Add(StandardStrings.MacGlyphNames[i]);
				nameCount = 258;
				return;
			}
			if (version == 2.0)
			{
				stream.Read(buffer, 0, 2);
				nameCount = (int)StreamReader.ReadUInt16(buffer);
				buffer = new byte[nameCount * 2];
				stream.Read(buffer, 0, nameCount * 2);
				uint[] nameIndices = new uint[nameCount];
				int j;
				for (j = 0; j < nameCount; j++) nameIndices[j] = StreamReader.ReadUInt16(buffer, j * 2);
				uint extraCount = 0;
				for (uint i = 0; i < nameCount; i++) if (nameIndices[i] > 257) extraCount++;

				byte[] nameBuffer = new byte[256];
				// One spare slot is kept, so an index one past the stored extra names still
				// resolves to ".notdef".
				string[] extraNames = new string[extraCount + 1];
				for (j = 0; j < extraNames.Length; j++) extraNames[j] = ".notdef";

				int length = 0;
				// Reading stops early at the end of the stream; missing extra names stay
				// ".notdef".
				for (int k = 0; k < extraCount && stream.Position != stream.Length; k++)
				{
					length = stream.ReadByte();
					stream.Read(nameBuffer, 0, length);
					extraNames[k] = Dalronia.Core.CodecUtils.GetString(nameBuffer, 0, length);
				}

				for (int k = 0; k < nameCount; k++)
				{
					if (nameIndices[k] > 257)
					{
						// Indices of 32768 and above, or beyond the stored extra names, are mapped
						// to ".notdef".
						if (nameIndices[k] < 32768 && nameIndices[k] - 258 < extraNames.Length) names.Add(extraNames[nameIndices[k] - 258]);
						else names.Add(".notdef");
					}
					else names.Add(StandardStrings.MacGlyphNames[nameIndices[k]]);
				}
				return;
			}
			if (version == 2.5)
			{
				nameCount = (int)StreamReader.ReadUInt16(stream);
				buffer = new byte[nameCount];
				stream.Read(buffer, 0, nameCount);
				for (int i = 0; i < nameCount; i++)
				{
					// In format 2.5 each byte is a delta added to the glyph index to give a
					// standard name index. Example: byte 3 at glyph 10 gives standard name 13.
					int standardIndex = buffer[i] + i;
					if (standardIndex < 258) names.Add(StandardStrings.MacGlyphNames[standardIndex]);
					else names.Add(".notdef");
				}
				return;
			}
			if (version == 4.0)
			{
				// In format 4 all remaining bytes are 2-byte codes, each stored as a 4-digit hex
				// name.
				nameCount = (int)((stream.Length - stream.Position) / 2);
				buffer = new byte[nameCount * 2];
				stream.Read(buffer, 0, nameCount * 2);
				for (int i = 0; i < nameCount; i++)
				{
					names.Add((buffer[i * 2] * 0x100 + buffer[i * 2 + 1]).ToString("X4"));
				}
				return;
			}
			throw new Exception("Unknown POST table format!");
		}

		/// <summary>
		/// Создание экземпляра таблицы post из потока входных данных без чтения имен символов
		/// </summary>
		/// <param name="stream">Входной поток, из которого считываются данные</param>
		/// <param name="unnamed">Не используется; символы считаются неназванными</param>
		public PostTable(System.IO.Stream stream, bool unnamed)
		{
			if (stream == null) return;
			glyphsUnnamed = true;
			stream.Position = 0;
			byte[] buffer = new byte[32];
			stream.Read(buffer, 0, 32);
			Double version = StreamReader.ReadFixed(buffer, 0);

			ItalicAngle = StreamReader.ReadFixed(buffer, 4);
			UnderlinePosition = StreamReader.ReadInt16(buffer, 8);
			UnderlineThickness = StreamReader.ReadInt16(buffer, 10);
			FixedPitch = StreamReader.ReadInt32(buffer, 12);
			MinMemType42 = StreamReader.ReadInt32(buffer, 16);
			MaxMemType42 = StreamReader.ReadInt32(buffer, 20);
			MinMemType1 = StreamReader.ReadInt32(buffer, 24);
			MaxMemType1 = StreamReader.ReadInt32(buffer, 28);

			nameCount = 0;
		}

		/// <summary>
		/// Создание пустого экземпляра таблицы
		/// </summary>
		public PostTable()
		{
		}

		/// <summary>
		/// Очищает таблицу
		/// </summary>
		public void Clear()
		{
			if (names != null) names.Clear();
			else names = new System.Collections.ArrayList();
			nameCount = 0;
			modified = true;
		}

		/// <summary>
		/// Возвращает имя символа по индексу
		/// </summary>
		/// <param name="index">Индекс имени</param>
		/// <returns></returns>
		public string GetName(int index)
		{
			// Unnamed tables make up names from the index, so the stored names list is not used.
			if (glyphsUnnamed)
			{
				if (index == 0) return ".notdef";
				return "glyph" + index.ToString();
			}
			if (index >= nameCount) return ".notdef";
			string name = names[index] as string;
			return name;
		}

		/// <summary>
		/// Заменяет назначенное имя на указанное
		/// </summary>
		/// <param name="index">Индекс назначения имени, которое необходимо заменить</param>
		/// <param name="name">Новое имя символа</param>
		/// <returns></returns>
		public bool SetName(int index, string name)
		{
			if (index >= nameCount) return false;
			names[index] = name;
			modified = true;
			return true;
		}

		/// <summary>
		/// Вставляет назначение имени по заданному индексу
		/// </summary>
		/// <param name="index">Индекс, по которому необходимо вставить имя</param>
		/// <param name="name">Новое имя символа</param>
		/// <returns></returns>
		public bool InsertName(int index, string name)
		{
			// Insert and remove only accept existing indices; an append at index nameCount is
			// refused, and Add should be used instead.
			if (index >= nameCount) return false;
			names.Insert(index, name);
			modified = true;
			nameCount++;
			return true;
		}

		/// <summary>
		/// Добавляет (вставляет в конец) новое имя в таблицу
		/// </summary>
		/// <param name="name">Имя, которое необходимо вставить</param>
		public void Add(string name)
		{
			names.Add(name);
			nameCount++;
			modified = true;
		}

		/// <summary>
		/// Удаляет запись с указанным индексом
		/// </summary>
		/// <param name="index">Индекс, где находится запись</param>
		/// <returns></returns>
		public bool RemoveName(int index)
		{
			if (index >= nameCount) return false;
			names.RemoveAt(index);
			nameCount--;
			modified = true;
			return true;
		}

		/// <summary>
		/// Записывает таблицу в выходной поток
		/// </summary>
		/// <param name="stream">Выходной поток, в который необходимо записать данные</param>
		public void Save(System.IO.Stream stream)
		{
			// The smallest fitting format is chosen: 3 when there are no names, 1 when all 258
			// names match the standard order, 2.5 when each name can be coded as a byte delta from
			// its standard index, and 2 otherwise.
			double format = 0;
			if (nameCount == 0) format = 3;
			if (nameCount == 258)
			{
				format = 1;
				for (int i = 0; i < 258; i++)
				{
					if ((names[i] as string) != StandardStrings.MacGlyphNames[i])
					{
						format = 0;
						break;
					}
				}
			}
			System.Collections.ArrayList standardNames = new System.Collections.ArrayList();
			if (nameCount <= 256 && format == 0)
			{
				format = 2.5;
				for (int i = 0; i < 258; i++) standardNames.Add(StandardStrings.MacGlyphNames[i]);
				for (int j = 0; j < nameCount; j++)
				{
					// A delta of 255 or less, including -1 for a name not in the standard list,
					// sends the format back to 0 and so to 2. The delta test decides the format.
					if (standardNames.IndexOf(names[j]) - j <= 255) format = 0;
				}
			}
			if (format == 0) format = 2;

			StreamWriter.WriteReal(stream, format);
			StreamWriter.WriteReal(stream, ItalicAngle);
			StreamWriter.WriteInt16(stream, UnderlinePosition);
			StreamWriter.WriteInt16(stream, UnderlineThickness);

			StreamWriter.WriteUInt32(stream, (uint)FixedPitch);
			StreamWriter.WriteUInt32(stream, (uint)MinMemType42);
			StreamWriter.WriteUInt32(stream, (uint)MaxMemType42);
			StreamWriter.WriteUInt32(stream, (uint)MinMemType1);
			StreamWriter.WriteUInt32(stream, (uint)MaxMemType1);
			if (format == 3 || format == 1) return;
			// Format 2 is reached without the 2.5 test having filled the standard list, so it is
			// filled here.
			if (standardNames.Count == 0) for (int i = 0; i < 258; i++) standardNames.Add(StandardStrings.MacGlyphNames[i]);
			if (format == 2.5)
			{
				StreamWriter.WriteUInt16(stream, (uint)nameCount);
				// Each byte stores the standard index minus the glyph index, and the reader adds
				// the glyph index back.
				for (int i = 0; i < nameCount; i++) stream.WriteByte((byte)(standardNames.IndexOf(names[i]) - i));
				return;
			}

			if (format == 2)
			{
				System.Collections.ArrayList extraNames = new System.Collections.ArrayList();

				StreamWriter.WriteUInt16(stream, (uint)nameCount);
				int nextIndex = 258;
				for (int i = 0; i < nameCount; i++)
				{
					// A standard name is written as its index 0..257. Every other name gets the
					// next index from 258 up and is stored as a length-prefixed string in the
					// order of first use. A repeated custom name is stored again.
					if (standardNames.Contains(names[i] as string)) StreamWriter.WriteUInt16(stream, (uint)standardNames.IndexOf(names[i]));
					else
					{
						StreamWriter.WriteUInt16(stream, (uint)nextIndex);
						int length = (names[i] as string).Length;

						byte[] bytes = new byte[length + 1];
						bytes[0] = (byte)length;
						// Each character is cut to its low byte, and the length byte limits a name
						// to 255 characters.
						for (int j = 0; j < length; j++) bytes[j + 1] = (byte)(names[i] as string)[j];
						extraNames.Add(bytes);
						nextIndex++;
					}
				}
				for (int i = 0; i < extraNames.Count; i++) stream.Write((byte[])extraNames[i], 0, ((byte[])extraNames[i]).Length);
				return;
			}
		}

		/// <summary>
		/// Поиск индекса назначения имени по имени символа
		/// </summary>
		/// <param name="name">Имя для поиска назначения</param>
		/// <returns></returns>
		public int IndexOfName(string name)
		{
			return names.IndexOf(name);
		}
		/// <summary>
		/// The table is marked unnamed, so GetName builds "glyphN" names and does not read the list
		/// filled here.
		/// </summary>
		internal static PostTable CreateNumbered(int glyphCount)
		{
			PostTable table = new PostTable();
			table.nameCount = glyphCount;
			table.glyphsUnnamed = true;
			table.ResetGlyphNames(glyphCount);
			return table;
		}


		/// <summary>
		/// Переименовывает все записи.
		/// Новые имена вписываются по порядку, добавляясь последовательно к "glyph" (e.g. "glyph0","glyph1",...).
		/// </summary>
		/// <param name="glyphCount">Количество имён для переименования.</param>
		public void ResetGlyphNames(int glyphCount)
		{
			// The count and the names list are set together so GetName and SetName stay within
			// range.
			nameCount = glyphCount;
			names.Clear();
			for (int i = 0; i < nameCount; i++) names.Add("glyph" + i.ToString());
		}
	}

	/// <summary>
	/// Класс инкапсулирует таблицу горизонтальных метрик шрифта 
	/// </summary>
	class LocaTable
	{
		/// <summary>
		/// Количество записей в таблице
		/// </summary>
		private int entryCount = 0;
		public int EntryCount
		{
			get
			{
				return entryCount;
			}
		}

		private System.Collections.ArrayList
			entries = new System.Collections.ArrayList();

		/// <summary>
		/// Создание экземпляра таблицы из потока входных данных
		/// </summary>
		/// <param name="stream">Входной поток, из которого необходимо считать данные</param>
		/// <param name="metricCount">Количество полных записей (ширина и отступ) в начале таблицы</param>
		public LocaTable(System.IO.Stream stream, int metricCount)
		{
			if (stream.Length == 0) return;
			int i = 0;
			byte[] buffer = new byte[metricCount * 4];
			stream.Position = 0;
			stream.Read(buffer, 0, metricCount * 4);
			for (i = 0; i < metricCount; i++)
			{
				HorizontalMetric metric;
				metric.AdvanceWidth = (int)StreamReader.ReadUInt16(buffer, i * 4);
				metric.LeftSideBearing = StreamReader.ReadInt16(buffer, i * 4 + 2);
				entries.Add(metric);
			}
			// Entries after metricCount carry only a bearing and reuse the advance width of the
			// last full metric. A metricCount of zero makes this index -1.
			int lastAdvance = ((HorizontalMetric)entries[metricCount - 1]).AdvanceWidth;
			// Every byte past the full metrics is taken as 2-byte bearings; an odd trailing byte
			// is dropped.
			int extraCount = ((int)stream.Length - metricCount * 4) / 2;
			buffer = new byte[extraCount * 2];
			stream.Read(buffer, 0, extraCount * 2);
			for (i = 0; i < extraCount; i++)
			{
				HorizontalMetric metric;
				metric.LeftSideBearing = StreamReader.ReadInt16(buffer, i * 2);
				metric.AdvanceWidth = lastAdvance;
				entries.Add(metric);
			}
			entryCount = entries.Count;
		}

		/// <summary>
		/// Создание пустого экземпляра таблицы
		/// </summary>
		public LocaTable()
		{
		}

		/// <summary>
		/// Возвращает значение записи с указанным индексом
		/// </summary>
		/// <param name="index">Индекс записи</param>
		/// <returns></returns>
		public HorizontalMetric Get(int index)
		{
			// An index past the end returns the last entry, matching how trailing entries reuse
			// the last width. On an empty table this index is -1.
			if (index < entryCount) return (HorizontalMetric)entries[index];
			return (HorizontalMetric)entries[entryCount - 1];
		}

		/// <summary>
		/// Переопределяет записи в таблице
		/// </summary>
		/// <param name="metric">Новое значение записи</param>
		/// <param name="index">Индекс записи, которую необходимо переопределить</param>
		public void Set(HorizontalMetric metric, int index)
		{
			// Setting past the end pads the gap with zero metrics. Example: with 3 entries, Set at
			// index 5 adds two zero entries and the metric, leaving entryCount 6.
			if (index < entryCount) { entries[index] = metric; return; }
			HorizontalMetric empty;
			empty.AdvanceWidth = 0;
			empty.LeftSideBearing = 0;
			for (int i = 0; i < index - entryCount; i++) entries.Add(empty);
			entries.Add(metric);
			entryCount = index + 1;
		}

		/// <summary>
		/// Вставляет запись по заданному индексу
		/// </summary>
		/// <param name="metric">Новое значение записи</param>
		/// <param name="index">Индекс, куда необходимо вставить запись</param>
		public void Insert(HorizontalMetric metric, int index)
		{
			// An index at or past the end falls through to Set, which pads with zero entries
			// instead of inserting.
			if (index < entryCount)
			{
				entries.Insert(index, metric);
				entryCount++;
				return;
			}
			Set(metric, index);
		}

		/// <summary>
		/// Добавляет (вставляет в конец) новую запись в таблицу
		/// </summary>
		/// <param name="metric">Новое значение записи</param>
		public void Add(HorizontalMetric metric)
		{
			entries.Add(metric);
			entryCount++;
		}

		public void Add(int advanceWidth, int leftSideBearing)
		{
			HorizontalMetric metric;
			metric.AdvanceWidth = advanceWidth;
			metric.LeftSideBearing = leftSideBearing;
			entries.Add(metric);
			entryCount++;
		}

		/// <summary>
		/// Удаляет запись по указанному индексу
		/// </summary>
		/// <param name="index">Индекс записи, которую необходимо удалить</param>
		public void RemoveEntry(int index)
		{
			if (index < entryCount) { entries.RemoveAt(index); entryCount--; }
		}

		/// <summary>
		/// Удаляет все записи 
		/// </summary>
		public void RemoveAll()
		{
			if (entries != null) entries.Clear();
			else entries = new System.Collections.ArrayList();
			entryCount = 0;
		}

		/// <summary>
		/// Записывает таблицу в выходной поток
		/// </summary>
		/// <param name="stream">Выходной поток, в который необходимо записать данные</param>
		/// <returns></returns>
		public int Save(System.IO.Stream stream)
		{
			// Trailing entries that share the last advance width are written as bearings only.
			// Example: widths 500,600,600,600 give count 2, so two full metrics are written, then
			// two bearings, and 2 is returned as the number of full metrics.
			if (entryCount == 0) return 0;
			int count = 0;
			// посчитать число идущих подряд в конце записей с той же шириной
			int lastAdvance = ((HorizontalMetric)entries[entryCount - 1]).AdvanceWidth;
			// Starts one before the last entry, because the last entry itself must stay a full
			// metric carrying the shared width.
			int i = entryCount - 2;
			for (; i > -1 && ((HorizontalMetric)entries[i]).AdvanceWidth == lastAdvance; i--)
			{
				count++;
			}
			i = 0;
			for (; i < entryCount - count; i++)
			{
				StreamWriter.WriteUInt16(stream, (uint)((HorizontalMetric)entries[i]).AdvanceWidth);
				StreamWriter.WriteInt16(stream, ((HorizontalMetric)entries[i]).LeftSideBearing);
			}
			// Here i already equals entryCount - count, so these bearings continue right after the
			// last full metric.
			for (int j = 0; j < count; j++)
			{
				StreamWriter.WriteInt16(stream, ((HorizontalMetric)entries[i]).LeftSideBearing);
				i++;
			}
			return entryCount - count;
		}
	}
	}
}
