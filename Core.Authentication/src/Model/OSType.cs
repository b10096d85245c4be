/*
 * Device operating system codes; Iphone and IOS share value 2.
 */
using Xamarin.Forms;

namespace Core.Authentication.Model {
	public enum OSType
	{
		Unknown = 0,
		Android  = 1,
		IOS  = 2,
		Iphone = IOS
	} 
}
