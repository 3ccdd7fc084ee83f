/*
 * Supplies Spanish ordinal words to the OrdinalNames base by filling its Names map from numbers to
 * words. Keys run 1 through 20, then every ten up to 100, so a number such as 21 has no entry of
 * its own.
 */
using Dalronia.Xml;

namespace Dalronia.Publisher
{
	internal class SpanishOrdinalNames : OrdinalNames
	{
		/// <summary>
		/// Called to populate Names; each key is added exactly once here.
		/// </summary>
		protected override void FillOrdinals()
		{
			Names.Add(1, "Primero");
			Names.Add(2, "Segundo");
			Names.Add(3, "Tercero");
			Names.Add(4, "Cuarto");
			Names.Add(5, "Quinto");
			Names.Add(6, "Sexto");
			Names.Add(7, "Séptimo");
			Names.Add(8, "Octavo");
			Names.Add(9, "Noveno");
			Names.Add(10, "Décimo");
			Names.Add(11, "Undécimo");
			Names.Add(12, "Duodécimo");
			Names.Add(13, "Decimotercero");
			Names.Add(14, "Decimocuarto");
			Names.Add(15, "Decimoquinto");
			Names.Add(16, "Decimosexto");
			Names.Add(17, "Decimoséptimo");
			Names.Add(18, "Decimoctavo");
			Names.Add(19, "Decimonoveno");
			Names.Add(20, "Vigésimo");
			Names.Add(30, "Trigésimo");
			Names.Add(40, "Cuadragésimo");
			Names.Add(50, "Quincuagésimo");
			Names.Add(60, "Sexagésimo");
			Names.Add(70, "Septuagésimo");
			Names.Add(80, "Octagésimo");
			Names.Add(90, "Nonagésimo");
			Names.Add(100, "Centésimo");
		}
	}
}
