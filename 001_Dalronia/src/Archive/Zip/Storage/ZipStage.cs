/*
 * Stages numbered consecutively from 0 to 19, plus Aborted at 99, which lies outside that run.
 */
namespace Archive.Zip.Storage {
    internal enum ZipStage {
        Stage0 = 0,

        Stage1 = 1,

        Stage2 = 2,

        Stage3 = 3,

        Stage4 = 4,

        Stage5 = 5,

        Stage6 = 6,

        Stage7 = 7,

        Stage8 = 8,

        Stage9 = 9,

        Stage10 = 10,

        Stage11 = 11,

        Stage12 = 12,

        Stage13 = 13,

        Stage14 = 14,

        Stage15 = 15,

        Stage16 = 16,

        Stage17 = 17,

        Stage18 = 18,

        Stage19 = 19,

        /// <summary>
        /// Because of the gap from 19 to 99, a range check such as stage &lt;= Stage19 leaves
        /// Aborted out.
        /// </summary>
        Aborted = 99
    }
}
