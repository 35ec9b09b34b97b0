/*
 * Drives FormThumbnail through reflection. The test writes a two-image file, shows the thumbnail
 * form over its folder, checks the list entries, then invokes the private double-click handler on
 * the second entry and inspects the FormDisp it opens. That viewer is modal, so the handler blocks
 * until it closes. A WinForms timer, ticking on the viewer's message loop, therefore reads the
 * viewer's private fields and closes it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ByrToBmp;
using Xunit;

namespace IfzToBitmap.Tests
{
	public class FormTests : IDisposable
	{
		private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

		public FormTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		private static T Field<T>(object form, string name)
		{
			// Throws if the field is not found, since GetField then returns null, so the names
			// must match the forms' private fields.
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		[Fact]
		public void DoubleClickedThumbnailOpensItsImageInTheViewer()
		{
			RawFile.Write(Path.Combine(dir, "s.byr"), RawFile.Image(1, 7, 6, 4, 200, 100, 50), RawFile.Image(2, 7, 6, 4, 10, 20, 30));
			Bitmap shown = null;
			int[] cameras = null;
			int[] captures = null;

			using (FormThumbnail thumbnail = new FormThumbnail(dir, "bfz", 100, (int)LanguageMode.English))
			using (Timer timer = new Timer())
			{
				thumbnail.Show();
				ListView list = Field<ListView>(thumbnail, "listByrImgView");
				Assert.Equal(new[] { "s.byr_1/2", "s.byr_2/2" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));

				// The viewer is modal: a timer reads it and closes it.
				timer.Interval = 100;
				timer.Tick += delegate
				{
					FormDisp viewer = Application.OpenForms.OfType<FormDisp>().FirstOrDefault();
					if (viewer != null)
					{
						timer.Stop();
						// The image is copied before Close so the assertion after the using block
						// works on a bitmap the test owns.
						shown = new Bitmap(Field<PictureBox>(viewer, "pictureBox1").Image);
						cameras = Field<int[]>(viewer, "camerano");
						captures = Field<int[]>(viewer, "captureno");
						viewer.Close();
					}
				};
				timer.Start();
				list.Items[1].Selected = true;
				typeof(FormThumbnail).GetMethod("listByrImgView_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(thumbnail, new object[] { list, EventArgs.Empty });
			}

			RawFile.AssertUniform(shown, 6, 4, Color.FromArgb(10, 20, 30));
			Assert.Equal(new[] { 1, 2 }, cameras);
			Assert.Equal(new[] { 7, 7 }, captures);
		}
	}
}
