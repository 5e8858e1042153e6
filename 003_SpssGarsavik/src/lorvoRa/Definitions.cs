/*
 * Lists ten three-letter token names; ScanServer tests data-file keys for the same letters.
 */
namespace lorvoRa
{
	public enum TokenName
	{
		SUM,CEL,LAB,NUM,DIM,IDX,USE,DAY,VAR,FRQ
	}
}
