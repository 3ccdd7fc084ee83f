using System;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// 	Блок двоичных данных
	/// </summary>
	internal class BinaryPayload
	{
		/// <summary>
		///		Двоичные данные
		/// </summary>
		public Byte[] Data;

		/// <summary>
		///		Создаёт блок двоичных данных
		/// </summary>
		/// <param name="data">Двоичные данные</param>
		public BinaryPayload(Byte[] data)
		{
			Data = data;
		}

		/// <summary>
		///		Сохраняет экземпляр в поток
		/// </summary>
		/// <param name="s">Поток для сохранения</param>
		public void Save(Stream s)
		{
			// Writes the whole array as it is, with no length prefix, so the reader must know the
			// size some other way.
			s.Write(Data, 0, Data.Length);
		}

	}
}
