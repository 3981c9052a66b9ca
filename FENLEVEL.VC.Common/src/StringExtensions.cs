/*
 * Extension form of MFunctions.Piece: text.Piece("^", 2) is the second "^"-delimited piece.
 */
namespace FENLEVEL.VC.Common
{
    public static class StringExtensions
    {
        public static string Piece(this string source, string delimiter, int pieceNum)
        {
            return MFunctions.Piece(source, delimiter, pieceNum);
        }
    }
}
