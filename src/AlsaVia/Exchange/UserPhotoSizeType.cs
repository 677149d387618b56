/*
 * Lists nine square photo sizes in ascending order, from 48x48 to 648x648.
 */
namespace AlsaVia.Exchange;


internal enum UserPhotoSizeType
{
	HR48x48,
	HR64x64,
	HR96x96,
	HR120x120,
	HR240x240,
	HR360x360,
	HR432x432,
	HR504x504,
	HR648x648
}
