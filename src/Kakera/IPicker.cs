/*
 * Image picker contract; Unimgpicker forwards its Show call to one implementation of it.
 */
namespace Kakera
{
	interface IPicker
	{
		void Show(string title, string outputFileName, int maxSize);
	}
}
