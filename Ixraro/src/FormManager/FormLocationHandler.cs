/*
 * Keeps each managed form's position and size under the current user's registry key
 * Software\<appName>\Forms, with one subkey per form name. HandleForm records the form and its
 * name, applies any saved bounds after fitting them into the primary screen's working area, and
 * subscribes to Closing. Each time the form closes, form_Closing writes the current bounds back;
 * the form leaves the table when it is disposed. Saved values only come into play on the next
 * HandleForm call for the same name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;

namespace FormManager
{
	/// <summary>
	/// This class provides an easy means for storing the location of your forms into the registry
	/// </summary>
	public class FormLocationHandler
	{
		private string appName;
		/// <summary>
		/// Maps each Form object to the registry subkey name given for it, so the shared Closing
		/// handler can find where to save. Handing the same form in twice makes Hashtable.Add
		/// throw.
		/// </summary>
		private Hashtable forms;
		/// <summary>
		/// Opened or created once in the constructor and used for every read and write.
		/// </summary>
		private RegistryKey rootKey;

		/// <summary>
		/// <para>This constructor takes the Application's Name as it's argument.</para>
		/// <para>This name is used when storing the form's location in the registry. It's a good idea to store the form's in a seperate folder in the registry</para>
		/// <para>In this case we save it in the CurrentUser class. I do not recommend attempting to save the information in the HKLM class</para>
		/// </summary>
		/// <param name="appName"></param>
		public FormLocationHandler(string appName)
		{
			//This is the name of the registry folder
			this.appName = appName;
			
			// Initialize the hashtable we will be using to store our form names and the form objects
			forms = new Hashtable();

			// Open or create the registry sub folder "Forms" in this case
			rootKey = Registry.CurrentUser.CreateSubKey(@"Software\" + this.appName+"\\Forms");
		}
		
		/// <summary>
		/// Handle a form's location persistance
		/// </summary>
		/// <param name="appName">The name of the applicaiton this should only be called oncce at the start of the application</param>
		/// <param name="formName">The name assigned to this form within the application</param>
		/// <param name="form">The form you would like to manage</param>
		/// <returns></returns>
		public static FormLocationHandler HandleFormForApp(string appName, string formName, Form form)
		{
			// Each call builds a separate handler, which opens the root key again and tracks only
			// this one form.
			FormLocationHandler flh = new FormLocationHandler(appName);
			flh.HandleForm(formName, form);
			return flh;
		}

		/// <summary>
		/// Handle the form's location persistance
		/// HandleForm does the following steps:
		/// - Add the form to the list of forms that have been handled
		/// - Open the registry key for this form
		/// - Position the form using the registry information if we have one
		/// - add an event handler for the form closing event
		/// </summary>
		/// <param name="form">The form you would like to manage</param>
		/// <param name="formName">The name assigned to this form within the application</param>
		public void HandleForm(string formName, Form form)
		{
			// First we add the form to the list and store it's name
			forms.Add(form, formName);

			// next we open the sub-registry key with the name we passed in
			RegistryKey newKey = rootKey.OpenSubKey(formName);
			
			// Initialize a rectangle to hold the working area of the current screen
			Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;			
			
			// Try to postion the form if we have a previous position
			try
			{
				// Fetch the values from the registry
				int x = Convert.ToInt32(newKey.GetValue("x"));
				// A missing subkey makes OpenSubKey return null, so the first GetValue call throws
				// and the catch below leaves the form's default placement untouched.
				int y = Convert.ToInt32(newKey.GetValue("y"));
				int width = Convert.ToInt32(newKey.GetValue("width"));
				int height = Convert.ToInt32(newKey.GetValue("height"));

				// If the values retrieved from the registry would have the form off the screen
				// set them to a visible position
				if(workingArea.Height < height) height = workingArea.Height;
				// The size is capped before position is checked, so the right and bottom shifts
				// below can never push the form past the left or top edge.
				if(workingArea.Width < width) width = workingArea.Width;
				if(workingArea.X > x) x = workingArea.X;
				if(workingArea.Y > y) y = workingArea.Y;

				// Example: working area 0,0 to 1920x1040, saved x=1800 and width=400; 2200 exceeds
				// 1920, so x becomes 1520 and the form ends flush with the right edge.
				if((x + width) > workingArea.Right) x = workingArea.Right - width;
				if((y + height) > workingArea.Bottom) y = workingArea.Bottom - height;

				// Finally position the form
				form.StartPosition = FormStartPosition.Manual;
				// StartPosition must already be Manual here, or the form would ignore Location
				// when it is shown.
				form.Location = new Point(x, y);
				form.Width = width;
				form.Height = height;
			} 
			catch (Exception e)
			{
				//If we have got this far something has gone wrong probably due to the registry values missing!
				Console.WriteLine("Exception Occurred: " + e.Message);
			}
			if (newKey != null) newKey.Close();

			// add an event handler for the close event
			form.Closing += new CancelEventHandler(form_Closing);
			form.Disposed += new EventHandler(form_Disposed);
		}

		/// <summary>
		///  handle the window closing event by saving the window location into the registry
		/// </summary>
		/// <param name="sender">This should always be a form!</param>
		/// <param name="e">Provided by the closing event, not used in this implementation</param>
		private void form_Closing(object sender, CancelEventArgs e)
		{
			// Only forms passed to HandleForm are subscribed, so the sender is always one of the
			// forms in the table.
			Form form = (Form)sender;

			//Only set the values if we are in normal window mode
			if(form.WindowState == FormWindowState.Normal)
			{
				//Fetch the regisry key and set out values
				string formName = (string) forms[form];
				// Bounds are saved only in Normal state, so a maximized or minimized form keeps
				// the last normal bounds; CreateSubKey opens the key or creates it on the first
				// save.
				RegistryKey newKey = rootKey.CreateSubKey(formName);
				newKey.SetValue("x", form.Location.X);
				newKey.SetValue("y", form.Location.Y);
				newKey.SetValue("width", form.Width);
				newKey.SetValue("height", form.Height);
				newKey.Close();
			}
		}

		private void form_Disposed(object sender, EventArgs e)
		{
			// Removing the entry stops the table from holding the disposed form; a hidden dialog or
			// a cancelled close keeps it, so the next close finds its name again.
			forms.Remove(sender);
		}
	}
}
