/*
 * Defines a model class that holds no state and has only an empty constructor.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using QuaraRia.ViewModels;

namespace QuaraRia.Models
{
	public class MainDataModel
	{
		public MainDataModel() { }
	}
}
