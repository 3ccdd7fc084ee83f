using System;
using System.Collections;
using System.IO;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Utility class. Provides various bezier-related calculations.
	/// </summary>
	internal class CurveIntersector
	{
		/// <summary>
		/// Calculates y (or x) coordinate of one of bezier curves, that belongs to
		/// specified bezier polygon, so that curve intersects with specified horizontal
		/// (or vertical) line. 
		/// It is assumed that intersection exists, ALWAYS.
		/// </summary>
		/// <param name="range">polygon points: coordinates along the result axe, coordinates along the parameter axe
		/// and flags telling which points are regular (on-curve) points</param>
		/// <param name="paramValue">value of 'known' axe coordinate</param>
		/// <param name="max">indicates, whether we should find maximum y for all possible intersections, or minimum y.</param>
		public static int FindExtremeX(CffStemRange range, int paramValue, bool max) {
			int resValue;
			if (max) {
				resValue = Int32.MinValue;
			} else {
				resValue = Int32.MaxValue;
			}

			ArrayList pointsAlongRes = range.resAxeValues;
			ArrayList pointsAlongParam = range.paramAxeValues;
			ArrayList pointRegularity = range.pointsRegularity;

			int numberOfPointsInPolygon = pointsAlongRes.Count;

			for (int i = 0; i < numberOfPointsInPolygon; i++) {
				if ((bool)pointRegularity[i]) {
					int V1 = (int)pointsAlongRes[i];
					int P1 = (int)pointsAlongParam[i];
					int next = (i + 1) % (numberOfPointsInPolygon);
					if ((bool)pointRegularity[next]) {
						int V2 = (int)pointsAlongRes[next];
						int P2 = (int)pointsAlongParam[next];

						if (Math.Min(P1, P2) <= paramValue && Math.Max(P1, P2) >= paramValue) {
							if (P1 == P2) {
								if (max) {
									resValue = Math.Max(resValue, Math.Max(V1, V2));
								} else {
									resValue = Math.Min(resValue, Math.Min(V1, V2));
								}
							} else {
								if (max) {
									resValue = Math.Max(resValue, (int)Math.Round((double)(V2 * (P1 - paramValue) + V1 * (paramValue - P2)) / (P1 - P2)));
								} else {
									resValue = Math.Min(resValue, (int)Math.Round((double)(V2 * (P1 - paramValue) + V1 * (paramValue - P2)) / (P1 - P2)));
								}
							}
						}
					} else {
						int nextnext = (next + 1) % (numberOfPointsInPolygon);
						if ((bool)pointRegularity[nextnext]) {
							int V2 = (int)pointsAlongRes[next];
							int P2 = (int)pointsAlongParam[next];
							int V3 = (int)pointsAlongRes[nextnext];
							int P3 = (int)pointsAlongParam[nextnext];
							double[] t = QuadraticEquation(P1 + P3 - 2 * P2, 2 * (P2 - P1), P1 - paramValue);
							if (t != null && ((t[0] >= 0 && t[0] <= 1) || (t[1] >= 0 && t[1] <= 1))) {
								int result1 = resValue;
								int result2 = resValue;
								if (t[0] >= 0 && t[0] <= 1) {
									result1 = (int)Math.Round((1 - t[0]) * (1 - t[0]) * V1 + 2 * (1 - t[0]) * t[0] * V2 + t[0] * t[0] * V3);
								}
								if (t[1] >= 0 && t[1] <= 1) {
									result2 = (int)Math.Round((1 - t[1]) * (1 - t[1]) * V1 + 2 * (1 - t[1]) * t[1] * V2 + t[1] * t[1] * V3);
								}
								if (max) {
									resValue = Math.Max(resValue, Math.Max(result1, result2));
								} else {
									resValue = Math.Min(resValue, Math.Min(result1, result2));
								}

							}
						} else {
							int V2 = (int)pointsAlongRes[next];
							int P2 = (int)pointsAlongParam[next];
							int V3 = (int)pointsAlongRes[nextnext];
							int P3 = (int)pointsAlongParam[nextnext];
							int lastnext = (nextnext + 1) % (numberOfPointsInPolygon);
							int V4 = (int)pointsAlongRes[lastnext];
							int P4 = (int)pointsAlongParam[lastnext];
							double[] t = CubicEquation(P1 - 3 * P2 + 3 * P3 - P4,
								3 * P2 - 6 * P3 + 3 * P4,
								3 * P3 - 3 * P4,
								P4 - paramValue);
							if (t != null && ((t[0] >= 0 && t[0] <= 1) ||
								(t[1] >= 0 && t[1] <= 1) ||
								(t[2] >= 0 && t[2] <= 1))) {
								int result1 = resValue;
								int result2 = resValue;
								int result3 = resValue;
								if (t[0] >= 0 && t[0] <= 1) {
									result1 = (int)Math.Round(t[0] * t[0] * t[0] * V1 +
										3 * (1 - t[0]) * t[0] * t[0] * V2 +
										3 * t[0] * (1 - t[0]) * (1 - t[0]) * V3 +
										(1 - t[0]) * (1 - t[0]) * (1 - t[0]) * V4);
								}
								if (t[1] >= 0 && t[1] <= 1) {
									result2 = (int)Math.Round(t[1] * t[1] * t[1] * V1 +
										3 * (1 - t[1]) * t[1] * t[1] * V2 +
										3 * t[1] * (1 - t[1]) * (1 - t[1]) * V3 +
										(1 - t[1]) * (1 - t[1]) * (1 - t[1]) * V4);
								}
								if (t[2] >= 0 && t[2] <= 1) {
									result3 = (int)Math.Round(t[2] * t[2] * t[2] * V1 +
										3 * (1 - t[2]) * t[2] * t[2] * V2 +
										3 * t[2] * (1 - t[2]) * (1 - t[2]) * V3 +
										(1 - t[2]) * (1 - t[2]) * (1 - t[2]) * V4);
								}
								if (max) {
									resValue = Math.Max(Math.Max(resValue, result1), Math.Max(result2, result3));
								} else {
									resValue = Math.Min(Math.Min(resValue, result1), Math.Min(result2, result3));
								}
							}
						}
					}
				}
			}
			return resValue;
		}

		private static double[] QuadraticEquation(double A, double B, double C) {
			if (A == 0) {
				if (B == 0) {
					return null;
				}
				double[] res = new double[2];
				res[0] = res[1] = -C / B;
				return res;
			}
			double D = B * B - 4 * A * C;
			if (D < 0) {
				return null;
			}
			double[] res1 = new double[2];
			res1[0] = (-B + Math.Sqrt(D)) / (2 * A);
			res1[1] = (-B - Math.Sqrt(D)) / (2 * A);
			return res1;
		}

		private static double[] CubicEquation(double A, double B, double C, double D) {
			if (A == 0) {
				double[] res = QuadraticEquation(B, C, D);
				if (res == null) {
					return null;
				}
				double[] res1 = new double[3];
				res1[0] = res[0];
				res1[1] = res1[2] = res[1];
				return res1;
			}

			double[] derivResult = QuadraticEquation(3 * A, 2 * B, C);

			if (derivResult == null || ((derivResult[0] <= 0 || derivResult[0] >= 1) && (derivResult[1] <= 0 || derivResult[1] >= 1))) {
				//2 extra points - at the edges. Only one result may exist.
				double result = FindCubicEquationResult(A, B, C, D, 0, 1);
				if (Double.IsNaN(result)) {
					return null;
				}
				double[] res1 = new double[3];
				res1[0] = result;
				res1[1] = result;
				res1[2] = result;
				return res1;
			}
			if (derivResult[0] > 0 && derivResult[0] < 1 && derivResult[1] > 0 && derivResult[1] < 1 && derivResult[0] != derivResult[1]) {
				//4 extra points - along pseudo-line, any of them may result in no solution
				double result1;
				double result2;
				double result3;
				if (derivResult[0] < derivResult[1]) {
					result1 = FindCubicEquationResult(A, B, C, D, 0, derivResult[0]);
					result2 = FindCubicEquationResult(A, B, C, D, derivResult[0], derivResult[1]);
					result3 = FindCubicEquationResult(A, B, C, D, derivResult[1], 1);
				} else {
					result1 = FindCubicEquationResult(A, B, C, D, 0, derivResult[1]);
					result2 = FindCubicEquationResult(A, B, C, D, derivResult[1], derivResult[0]);
					result3 = FindCubicEquationResult(A, B, C, D, derivResult[0], 1);
				}
				double nonErrorResult = result1;
				if (!Double.IsNaN(result3)) {
					nonErrorResult = result3;
				}
				if (!Double.IsNaN(result2)) {
					nonErrorResult = result2;
				}
				if (Double.IsNaN(nonErrorResult)) {
					return null;
				}
				if (Double.IsNaN(result1)) {
					result1 = nonErrorResult;
				}
				if (Double.IsNaN(result2)) {
					result2 = nonErrorResult;
				}
				if (Double.IsNaN(result3)) {
					result3 = nonErrorResult;
				}
				double[] res = new double[3];
				res[0] = result1;
				res[1] = result2;
				res[2] = result3;
				return res;
			}

			//2 extra points - One of extra points is inside curve, another could be inside or at the edges.
			double extraPoint;
			if (derivResult[0] > 0 && derivResult[0] < 1) {
				extraPoint = derivResult[0];
			} else {
				extraPoint = derivResult[1];
			}
			double r1 = FindCubicEquationResult(A, B, C, D, 0, extraPoint);
			double r2 = FindCubicEquationResult(A, B, C, D, extraPoint, 1);
			if (Double.IsNaN(r1)) {
				if (Double.IsNaN(r2)) {
					return null;
				}
				double[] res = new double[3];
				res[0] = r2;
				res[1] = r2;
				res[2] = r2;
				return res;
			}
			if (Double.IsNaN(r2)) {
				double[] res = new double[3];
				res[0] = r1;
				res[1] = r1;
				res[2] = r1;
				return res;
			}
			double[] res2 = new double[3];
			res2[0] = r1;
			res2[1] = r1;
			res2[2] = r2;
			return res2;
		}

		private static double FindCubicEquationValue(double A, double B, double C, double D, double t) {
			return A * t * t * t + B * t * t + C * t + D;
		}

		private static double FindCubicEquationResult(double A, double B, double C, double D, double rangeBegin, double rangeEnd) {
			if (FindCubicEquationValue(A, B, C, D, rangeBegin) * FindCubicEquationValue(A, B, C, D, rangeEnd) > 0) {
				return Double.NaN;
			}

			double coefA = A;
			double coefB = B;
			double coefC = C;
			double coefD = D;
			if (FindCubicEquationValue(A, B, C, D, rangeBegin) > 0) {
				coefA = -A;
				coefB = -B;
				coefC = -C;
				coefD = -D;
			}

			double leftResults = rangeBegin;
			double rightResults = rangeEnd;
			//Accuracy - 0.001.
			while ((rightResults - leftResults) > 0.001) {
				double temp = (rightResults + leftResults) / 2;
				if (FindCubicEquationValue(coefA, coefB, coefC, coefD, temp) < 0) {
					leftResults = temp;
				} else {
					rightResults = temp;
				}
			}

			return leftResults;
		}
	}


	/// <summary>
	/// Double-ended queue of objects backed by a growable array.
	/// Elements can be added and removed at both the back and the front.
	/// </summary>
	internal class ObjectDeque
	{
		int front;
		int back;
		int capacity;
		private object[] items;

		/// <summary>
		/// Creates deque with the given initial array size, starting in its middle.
		/// </summary>
		public ObjectDeque(int size) {
			capacity = size;
			items = new object[size];
			front = back = size / 2;
		}

		/// <summary>
		/// Default constructor. Gives 100 elements for the array and 50 free pushes at each end.
		/// </summary>
		public ObjectDeque() {
			capacity = 100;
			items = new object[100];
			front = back = 50;
		}

		public void Push(object o) {
			if (back == capacity - 1) {
				object[] List = items;
				items = new object[capacity += 50];
				List.CopyTo(items, 0);
			}
			items[back] = o;
			back++;
		}

		public void PushFront(object o) {
			if (front == 0) {
				object[] List = items;
				items = new object[capacity += 50];
				List.CopyTo(items, 50);
				front = 50;
				back += 50;
			}
			front--;
			items[front] = o;
		}

		/// <summary>
		/// Returns last pushed object that wasn't popped yet. If there is no elements, null is returned.
		/// </summary>
		/// <returns>Last pushed and not yet removed object, or null if all pushed objects are popped already.</returns>
		public object Pop() {
			if (back == front) {
				return null;
			}
			back--;
			object result = items[back];
			items[back] = null;
			return result;
		}

		/// <summary>
		/// Removes and returns the front element. If there is no elements, null is returned.
		/// </summary>
		/// <returns>Front element, or null if the deque is empty.</returns>
		public object PopFront() {
			if (back == front) {
				return null;
			}
			front++;
			object result = items[front - 1];
			items[front - 1] = null;
			return result;
		}

		/// <summary>
		/// Returns last pushed object that wasn't popped yet, but
		/// doesn't pop this object.
		/// If there is no elements, null is returned.
		/// </summary>
		/// <returns>Last pushed and not yet removed object, or null if all pushed objects are popped already.</returns>
		public object Peek() {
			if (back == front) {
				return null;
			}
			return items[back - 1];
		}

		/// <summary>
		/// Returns the front element without removing it.
		/// If there is no elements, null is returned.
		/// </summary>
		/// <returns>Front element, or null if the deque is empty.</returns>
		public object PeekFront() {
			if (back == front) {
				return null;
			}
			return items[front];
		}

		/// <summary>
		/// Gets element by position, counting from the front. Front element is numbered zero, next one is numbered 1, et cetera.
		/// </summary>
		public object this[int index] {
			get {
				if (back - front > index && index >= 0) {
					return items[front + index];
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Number of accessible elements in the deque.
		/// </summary>
		public int Count {
			get {
				return back - front;
			}
		}

		/// <summary>
		/// Clears deque
		/// </summary>
		public void Clear() {
			back = front = capacity / 2;
		}
	}

	//Table contents are read only on demand, so public members call EnsureLoaded() before using them.
	internal abstract class EncodingBase
	{

		protected bool loaded = false;

		public EncodingBase() {
		}

		protected abstract bool Load();

		protected void EnsureLoaded() {
			if (!loaded) {
				if (!Load()) {
					throw new FontErrorException("Can not load encoding");
				}
				loaded = true;
			}
		}

	}

	namespace Programs {
	/// <summary>
	/// Provides access to CMAP table.
	/// </summary>
	internal class CmapTable : EncodingBase
	{
		#region Private Fields

		public int SpecificId;
		public int PlatformId;
		public int Format;
		System.IO.Stream stream;
		int offset;
		bool modified;

		/// <summary>
		/// Char code to glyph index map, sorted by char code.
		/// </summary>
		SortedList map;

		#endregion

		public bool Modified {
			get {
				return modified;
			}
		}

		public bool IsEmpty() {
			EnsureLoaded();
			if (map.Count == 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gives acess to cmap subtable, starting from offset in stream.
		/// </summary>
		/// <param name="s">Stream that contains cmap subtable data.</param>
		/// <param name="offset">Offset, from wich cmap subtable data stored in stream.</param>
		public CmapTable(System.IO.Stream s, int offset) {
			this.offset = offset;
			stream = s;


			stream.Seek(this.offset, SeekOrigin.Begin);

			Format = StreamReader.ReadInt16(stream);
		}

		public CmapTable(System.IO.Stream s) {
			this.offset = 0;
			stream = s;

			stream.Seek(0, SeekOrigin.Begin);

			Format = StreamReader.ReadInt16(stream);
		}

		/// <summary>
		/// Empty subtable constructor.
		/// </summary>
		public CmapTable() {
			Format = -1;
			offset = 0;
			loaded = true;
			stream = null;

			map = new SortedList();

			modified = true;
		}

		/// <summary>
		/// Loads all info from stream.
		/// </summary>
		protected override bool Load() {
			if (stream == null) {
				return false;
			}

			stream.Seek(this.offset + 2, SeekOrigin.Begin);

			switch (Format) {
				case 0: //if table has 0 format
					map = new SortedList();
					byte[] buffer0 = new byte[256];
					stream.Seek(4, SeekOrigin.Current);
					stream.Read(buffer0, 0, 256);
					for (int i = 0; i < 256; i++) {
						if (buffer0[i] != 0) {
							map.Add(i, (int)buffer0[i]);
						}
					}
					return true;
				case 2: //if table has 2 form at
					if (stream == null) {
						return false;
					}

					map = new SortedList();
					//loading of CMAP particula subtable
					int[] subHeaderKeys = new int[256]; //keysTable
					byte[] data = new byte[512];

					int length = (int)StreamReader.ReadUInt16(stream);
					stream.Seek(2, SeekOrigin.Current);
					stream.Read(data, 0, 512);

					for (int i = 0; i < 256; ++i) {
						subHeaderKeys[i] = (int)((data[i * 2] << 8) | data[i * 2 + 1]) / 8;
					}

					int subHeadersCount = 0;
					for (int i = 0; i < 256; i++) {
						if (subHeaderKeys[i] > subHeadersCount) {
							subHeadersCount = subHeaderKeys[i];
						}
					}
					subHeadersCount++;

					SubHeader[] subHeaders = new SubHeader[subHeadersCount];

					stream.Seek(offset + 518, SeekOrigin.Begin);
					for (int i = 0; i < subHeadersCount; i++) {
						stream.Read(data, 0, 8);
						subHeaders[i].FirstCode = (int)StreamReader.ReadUInt16(data);
						subHeaders[i].EntryCount = (int)StreamReader.ReadUInt16(data, 2);
						subHeaders[i].IdDelta = StreamReader.ReadInt16(data, 4);
						subHeaders[i].IdRangeOffset = (int)StreamReader.ReadUInt16(data, 6);
					}

					int glyphOffsetLength = length - 518 - subHeadersCount * 8;
					if (glyphOffsetLength < 0) {
						return false;
					}
					data = new byte[glyphOffsetLength];
					stream.Read(data, 0, length - 518 - subHeadersCount * 8);

					int[] glyphOffset = new int[(length - 518 - subHeadersCount * 8) / 2];
					for (int i = 0; i < (length - 518 - subHeadersCount * 8) / 2; i++) {
						glyphOffset[i] = (int)StreamReader.ReadUInt16(data, i * 2);
					}

					for (int i = 0; i < 256; ++i) //bytes loop
					{
						if (subHeaderKeys[i] > 0 || i == 0) {
							//real subheader
							int ours = subHeaderKeys[i];
							int index = 0;
							int shift = (subHeadersCount - ours - 1) * 8 + 2;
							for (int j = 0; j < subHeaders[ours].EntryCount; j++) {
								int glyphOffsetIndex = (subHeaders[ours].IdRangeOffset - shift) / 2 + j;
								if (glyphOffsetIndex < 0 || glyphOffsetIndex >= glyphOffset.Length) {
									continue;
								}
								index = glyphOffset[glyphOffsetIndex];
								if (index != 0) {
									index += subHeaders[ours].IdDelta;
									map[i << 8 | (subHeaders[ours].FirstCode + j)] = index;
								}
							}
						}
					}

					return true;
				case 4: //if cmap table has format 4
					map = new SortedList();
					int length4 = (int)StreamReader.ReadUInt16(stream);
					stream.Seek(2, SeekOrigin.Current);
					int segCount = (int)StreamReader.ReadUInt16(stream) / 2;
					ushort[] endCountArray = new ushort[segCount];
					ushort[] startCountArray = new ushort[segCount];
					short[] idDeltaArray = new short[segCount];
					ushort[] idRangeOffsetArray = new ushort[segCount];

					stream.Seek(6, SeekOrigin.Current);

					byte[] xdata = new byte[segCount * 2];
					stream.Read(xdata, 0, segCount * 2);
					for (int i = 0; i < segCount; ++i) {
						endCountArray[i] = (ushort)StreamReader.ReadUInt16(xdata, i * 2);
					}

					stream.Seek(2, SeekOrigin.Current);
					stream.Read(xdata, 0, segCount * 2);

					for (int i = 0; i < segCount; ++i) {
						startCountArray[i] = (ushort)StreamReader.ReadUInt16(xdata, i * 2);
					}

					stream.Read(xdata, 0, segCount * 2);

					for (int i = 0; i < segCount; ++i) {
						idDeltaArray[i] = (short)StreamReader.ReadInt16(xdata, i * 2);
					}

					stream.Read(xdata, 0, segCount * 2);

					for (int i = 0; i < segCount; ++i) {
						idRangeOffsetArray[i] = (ushort)(StreamReader.ReadUInt16(xdata, i * 2) / 2);
					}

					if (length4 - 16 - 8 * segCount < 0) {
						return false;
					}
					ushort[] glyphIndexArray = new ushort[(length4 - 16 - 8 * segCount) / 2];
					xdata = new byte[length4 - 16 - segCount * 8];

					stream.Read(xdata, 0, length4 - 16 - segCount * 8);

					for (int i = 0; i < (length4 - 16 - segCount * 8) / 2; ++i) {
						glyphIndexArray[i] = (ushort)StreamReader.ReadUInt16(xdata, 2 * i);
					}

					segCount--;

					for (int i = 0; i < segCount; ++i) {
						if (idRangeOffsetArray[i] != 0) {
							idRangeOffsetArray[i]--;
						}
					}

					ushort glyphIndex = 0;
					for (int i = 0; i < segCount; i++)
						for (int j = 0; j < endCountArray[i] - startCountArray[i] + 1; j++) {
							if (idRangeOffsetArray[i] != 0) {
								int glyphPos = idRangeOffsetArray[i] - segCount + i + j;
								if (glyphPos >= 0 && glyphPos < glyphIndexArray.Length) {
									glyphIndex = glyphIndexArray[glyphPos] == 0 ? (ushort)0 : (ushort)(glyphIndexArray[glyphPos] + idDeltaArray[i]);
								}
							} else {
								glyphIndex = (ushort)(startCountArray[i] + j + idDeltaArray[i]);
							}
							if (glyphIndex != 0) {
								map[startCountArray[i] + j] = (int)glyphIndex;
							}
						}

					return true;
				case 6:
					map = new SortedList();

					stream.Seek(4, SeekOrigin.Current);
					int firstCode = (int)StreamReader.ReadUInt16(stream);
					int entryCount = (int)StreamReader.ReadUInt16(stream);

					byte[] glyphIndices = new byte[entryCount * 2];
					stream.Read(glyphIndices, 0, entryCount * 2);
					int temp;

					for (int i = 0; i != entryCount; i++) {
						uint index = StreamReader.ReadUInt16(glyphIndices, i * 2);
						temp = (int)index;
						if (index != 0) {
							map[firstCode + i] = temp;
						}
					}

					return true;
				case 8:
					WarningHandler.Instance().RaiseWarning(290, "CMAP subtable format 8 is not supported!", false);
					map = new SortedList();
					return true;
				case 10:
					WarningHandler.Instance().RaiseWarning(291, "CMAP subtable format 10 is not supported!", false);
					map = new SortedList();
					return true;
				case 12:
					WarningHandler.Instance().RaiseWarning(292, "CMAP subtable format 12 is not supported!", false);
					map = new SortedList();
					return true;
				default:
					WarningHandler.Instance().RaiseWarning(293, "CMAP subtable has wrong format: platformID = " + PlatformId.ToString() + " specificID = " + SpecificId.ToString() + " format = " + Format.ToString() + ".", false);
					map = new SortedList();
					return true;
			}
		}

		#region Public Methods

		/// <summary>
		/// Returns first charcode and its glyph index.
		/// </summary>
		/// <param name="glyphIndex">Glyph index of first charcode.</param>
		/// <returns>First charcode</returns>
		public int FirstKey(ref int glyphIndex) {
			EnsureLoaded();
			if (map.Count == 0) {
				glyphIndex = 0;
				return 0;
			}

			int charCode = 0;
			foreach (DictionaryEntry pair in map) {
				glyphIndex = (int)pair.Value;
				charCode = (int)pair.Key;
				break;
			}
			return charCode;
		}

		/// <summary>
		/// Returns last charcode and its glyph index.
		/// </summary>
		/// <param name="glyphIndex">Glyph index of last charcode.</param>
		/// <returns>Last charcode</returns>
		public int LastKey(ref int glyphIndex) {
			EnsureLoaded();
			int i = map.Count;
			if (i == 0) {
				return 0;
			}

			glyphIndex = (int)map.GetValueList()[i - 1];
			return (int)map.GetKeyList()[i - 1];
		}

		/// <summary>
		/// Returns charcode following the given one and its glyph index.
		/// </summary>
		/// <param name="code">Charcode to start from.</param>
		/// <param name="glyphIndex">Glyph index of following charcode.</param>
		/// <returns>Following charcode</returns>
		public int NextKey(int code, ref int glyphIndex) {
			EnsureLoaded();
			if (map.Count == 0) {
				glyphIndex = 0;
				return 0;
			}

			int index = map.IndexOfKey(code);
			if (index == -1) {
				glyphIndex = 0;
				return 0;
			}

			if (index + 1 == map.Count) {
				return code;
			}

			glyphIndex = (int)map.GetValueList()[index + 1];
			return (int)map.GetKeyList()[index + 1];

		}

		/// <summary>
		/// Gets glyph index by code.
		/// </summary>
		/// <param name="code">Character code, which glyph index is required.</param>
		/// <returns>Glyph index. 0 index means undefined glyph (rectangle, usualy).</returns>
		public int GetGlyphIndex(int code) {
			EnsureLoaded();
			if (map.Contains(code)) {
				return (int)map[code];
			} else {
				return 0;
			}
		}

		public int FindKey(int index) {
			EnsureLoaded();

			foreach (int key in map.Keys) {
				if ((int)map[key] == index) {
					return key;
				}
			}

			return -1;
		}

		/// <summary>
		/// Sets glyph index for charcode.
		/// 
		/// </summary>
		/// <param name="code">Character code, which glyph index is setted.</param>
		/// <param name="glyphIndex">Glyph index. 0 index means undefined glyph (rectangle, usualy).</param>
		public void SetGlyph(int code, int glyphIndex) {
			EnsureLoaded();
			if (glyphIndex != 0) {
				map[code] = glyphIndex;
				modified = true;
			} else {
				if (map.ContainsKey(code)) {
					map.Remove(code);
					modified = true;
				}
			}
		}

		/// <summary>
		/// Clears cmap subtable.
		/// </summary>
		public void Clear() {
			if (map == null) {
				map = new SortedList();
				loaded = true;
				return;
			}

			if (map.Count == 0) {
				return;
			}

			map.Clear();
			modified = true;
		}

		/// <summary>
		/// Removes all charcodes mapped to the glyph index and shifts greater glyph indices down by one.
		/// </summary>
		/// <param name="glyphIndex">Glyph index to remove.</param>
		public void RemoveValue(int glyphIndex) {
			EnsureLoaded();
			if (map.Count == 0) {
				return;
			}

			for (int i = 0; i < map.Count; i++) {
				int value = (int)map.GetValueList()[i];
				if (value == glyphIndex) {
					map.RemoveAt(i);
					i--;
				} else if (value > glyphIndex) {
					map.SetByIndex(i, value - 1);
				}
			}
			modified = true;
		}

		/// <summary>
		/// Saves current table into stream using the given subtable format.
		/// </summary>
		/// <param name="output">Stream to write to.</param>
		/// <param name="format">Subtable format.</param>
		/// <returns>False if there is symbols which can't be represented in used subtable format.</returns>
		public bool Save(System.IO.Stream output, int format) {
			if (!loaded) {
				stream.Seek(this.offset + 2, SeekOrigin.Begin);

				int length;
				if (Format == 8 || Format == 10 || Format == 12) {
					stream.Seek(2, SeekOrigin.Current);
					uint high = (uint)StreamReader.ReadUInt16(stream);
					uint low = (uint)StreamReader.ReadUInt16(stream);
					length = (int)((high << 16) | low);
				} else {
					length = (int)StreamReader.ReadUInt16(stream);
				}
				stream.Seek(offset, SeekOrigin.Begin);

				byte[] data = new byte[length];

				stream.Read(data, 0, length);

				output.Write(data, 0, length);

				return true;
			}

			switch (format) {
				case 0: //if format of cmap subtable should be 0
					StreamWriter.WriteUInt16(output, 0);	//subtable format
					StreamWriter.WriteUInt16(output, 262);	//subtables bytes count
					StreamWriter.WriteUInt16(output, 0);	//subtable language code

					bool res = true; //cmap subtable can represent all glyphs

					for (int i = 0; i < 256; ++i)
					{
						if (map.ContainsKey(i)) {
							output.WriteByte((byte)(int)map[i]);
							if ((int)map[i] > 255)
								res = false;
						} else {
							output.WriteByte((byte)0);
						}
					}

					return res;
				case 4:

					int N = map.Count;
					int[] keys = new int[N];
					int[] value = new int[N];
					int position = 0;
					foreach (DictionaryEntry pair in map) {
						keys[position] = (int)pair.Key;
						value[position] = (int)pair.Value;
						position++;
					}

					//format 4
					ArrayList startCount = new ArrayList();
					ArrayList endCount = new ArrayList();
					ArrayList idRangeOffset = new ArrayList();
					ArrayList glyphIndexArray = new ArrayList();
					ArrayList idDelta = new ArrayList();
					if (N != 0)
						endCount.Add(keys[0]);
					int runlen = 1;
					int curPos = 1;

					for (int i = 1; i < N; i++) //цикл по кодам в TTF, для которых есть глиф
					{
						//в новом сегменте кода делу плюса нет
						if (keys[i - 1] + 1 != keys[i]) {
							//а в старом?
							if (curPos != runlen && runlen > 4) {
								startCount.Add(keys[i - runlen - 1]);
								endCount.Add(keys[i - runlen]);
								idRangeOffset.Add(glyphIndexArray.Count * 2 + 1);
								for (int j = 0; j < curPos - runlen; j++)
									glyphIndexArray.Add(value[i - curPos + j]);
								idDelta.Add(0);
								curPos = runlen;
							}

							//Не вошло в длину сегмента
							if (curPos == runlen) {
								startCount.Add(keys[i - 1]);
								endCount.Add(keys[i]);
								idRangeOffset.Add(0);
								idDelta.Add(value[i - runlen] - keys[i - runlen]);
								curPos = runlen = 1;
							} else //вошло в длину сегмента
							{
								startCount.Add(keys[i - 1]);
								endCount.Add(keys[i]);
								idRangeOffset.Add(glyphIndexArray.Count * 2 + 1);
								for (int j = 0; j < curPos; j++)
									glyphIndexArray.Add(value[i - curPos + j]);
								idDelta.Add(0);
								curPos = runlen = 1;
							}
						} else //в новом сегменте кода длина плюса была пройдена
						{
							if (value[i - 1] + 1 == value[i]) {
								runlen++;
								curPos++;
							} else if (runlen > 4) {
								if (curPos != runlen) {
									startCount.Add(keys[i - runlen - 1]);
									endCount.Add(keys[i - runlen]);
									idRangeOffset.Add(glyphIndexArray.Count * 2 + 1);
									for (int j = 0; j < curPos - runlen; j++)
										glyphIndexArray.Add(value[i - curPos + j]);
									idDelta.Add(0);
								}
								startCount.Add(keys[i - 1]);
								endCount.Add(keys[i]);
								idRangeOffset.Add(0);
								idDelta.Add(value[i - runlen] - keys[i - runlen]);
								curPos = runlen = 1;
							} else {
								runlen = 1;
								curPos++;
							}

						}
					}
					if (curPos != runlen && runlen > 4) {
						startCount.Add(keys[N - runlen - 1]);
						endCount.Add(keys[N - runlen]);
						idRangeOffset.Add(glyphIndexArray.Count * 2 + 1);
						for (int j = 0; j < curPos - runlen; j++)
							glyphIndexArray.Add(value[N - curPos + j]);
						idDelta.Add(0);

						curPos = runlen;
					}

					if (N != 0) {
						if (curPos == runlen) {
							startCount.Add(keys[N - 1]);
							idRangeOffset.Add(0);
							idDelta.Add(value[N - runlen] - keys[N - runlen]);
						} else {
							startCount.Add(keys[N - 1]);
							idRangeOffset.Add(glyphIndexArray.Count * 2 + 1);
							for (int j = 0; j < curPos; j++)
								glyphIndexArray.Add(value[N - curPos + j]);
							idDelta.Add(0);
						}
					}

					endCount.Add(65535);
					startCount.Add(65535);
					idDelta.Add(1);
					idRangeOffset.Add(0);

					int segCount = endCount.Count;

					//calculate idRangeOffset values
					for (int i = 0; i < segCount - 1; ++i) {
						if ((int)idRangeOffset[i] != 0)
							idRangeOffset[i] = (int)idRangeOffset[i] + (segCount - i) * 2 - 1;
					}

					//format
					//length
					//language
					//segmentsCountX2
					//searchRange = 2 * pow(2, floor(log(segcount)/log(2)))
					//entrySelector
					//rangeShift
					int subtableLength = glyphIndexArray.Count * 2 + segCount * 8 + 16;
					if (subtableLength > 65535)
						return false;

					StreamWriter.WriteUInt16(output, 4);
					StreamWriter.WriteUInt16(output, (uint)segCount * 8 + 16 + (uint)glyphIndexArray.Count * 2);

					StreamWriter.WriteInt16(output, 0);//language

					StreamWriter.WriteUInt16(output, (uint)segCount * 2);

					int power = 2 * (int)Math.Pow(2, (int)Math.Floor(Math.Log(segCount) / Math.Log(2)));
					StreamWriter.WriteUInt16(output, (uint)power);
					StreamWriter.WriteUInt16(output, (uint)Math.Floor(Math.Log(segCount) / Math.Log(2)));
					StreamWriter.WriteUInt16(output, (uint)(2 * segCount - power));

					for (int i = 0; i < segCount; i++) {
						StreamWriter.WriteUInt16(output, (uint)(int)startCount[i]);
					}

					StreamWriter.WriteInt16(output, 0);//reservedPad

					for (int i = 0; i < segCount; i++) {
						StreamWriter.WriteUInt16(output, (uint)(int)endCount[i]);
					}

					for (int i = 0; i < segCount; i++) {
						StreamWriter.WriteInt16(output, (int)idDelta[i]);
					}

					for (int i = 0; i < segCount; i++) {
						StreamWriter.WriteUInt16(output, (uint)(int)idRangeOffset[i]);
					}

					N = glyphIndexArray.Count;
					for (int i = 0; i < N; i++) {
						StreamWriter.WriteUInt16(output, (uint)(int)glyphIndexArray[i]);
					}
					return true;
				case 6:
					int charCode = 0;
					int firstCharCode = FirstKey(ref charCode);
					int count = LastKey(ref charCode) - firstCharCode + 1;

					if (count > 32762)
						return false;

					StreamWriter.WriteUInt16(output, 6);
					StreamWriter.WriteUInt16(output, (uint)(10 + count * 2));
					StreamWriter.WriteUInt16(output, 0);
					StreamWriter.WriteUInt16(output, (uint)firstCharCode);
					StreamWriter.WriteUInt16(output, (uint)count);

					for (int i = 0; i < count; i++) {
						StreamWriter.WriteUInt16(output, (uint)this.GetGlyphIndex(firstCharCode + i));
					}

					return true;
				default:
					return false;
			}
		}


		/// <summary>
		/// Saves current table into stream.
		/// </summary>
		/// <param name="output">Stream to write to.</param>
		public bool Save(System.IO.Stream output) {
			if (Format == -1) {
				if (PlatformId == 1) {
					Format = 0;
				}
				if (PlatformId == 0 || PlatformId == 3) {
					Format = 4;
				}
			}
			return Save(output, Format);
		}

		#endregion

		#region Structures
		struct SubHeader
		{
			public int FirstCode;
			public int EntryCount;
			public int IdDelta;
			public int IdRangeOffset;
		}
		#endregion
	}
	}
}
