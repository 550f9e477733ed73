/*
 * PairColor keeps two colors with their text forms and disable flags, and compares by the two
 * colors alone. ResourceDescriptor ties a name and key to a file, reads the whole file into an
 * in-memory stream and writes that stream back out. The stream and the reload flag are not
 * serialized, so a deserialized descriptor holds no data until LoadResource runs again.
 */
using System;
using System.Drawing;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Структура описывающая веса и цвет
    /// </summary>
    [Serializable]
    public class PairColor
    {
        public Color Color1;
        public Color Color2;

        public String ColorText1;
        public String ColorText2;

        public Boolean DisableColor1;
        public Boolean DisableColor2;

        public PairColor(Color color1, Color color2)
        {
            Color1 = color1;
            Color2 = color2;
        }

        /// <summary>
        /// Only Color1 and Color2 take part; pairs that differ just in text or disable flags are
        /// equal.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            // A safe cast: an object of another type yields null and returns false.
            var clr = obj as PairColor;
            if (clr == null) return false;
            return (this.Color1 == clr.Color1 && this.Color2 == clr.Color2);
        }

        public override Int32 GetHashCode()
        {
            // The sum of both hashes agrees with Equals; swapped colors hash alike yet are
            // unequal, which is allowed.
            return Color1.GetHashCode() + Color2.GetHashCode();
        }
    }

	/// <summary>
	/// Класс описывает ресурс.
	/// </summary>
	[Serializable]
	public class ResourceDescriptor
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public ResourceDescriptor(string name, string key, string fileName)
		{
			this.Name = name;
			this.Key = key;
			this.FileName = fileName;
		}

		private String FName = "";
        /// <summary>
        /// Имя ресурса.
        /// </summary>
		public String Name
		{
			get {return FName;}
			set {FName = value;}
		}

		private String FKey = "";
        /// <summary>
        /// Уникальный ключ ресурса, по которому идентифицируется ресурс.
        /// </summary>
		public String Key
		{
			get {return FKey;}
			set {FKey = value;}
		}

		private String FFileName = "";
        /// <summary>
        /// Имя файла отображения.
        /// </summary>
		public String FileName
		{
			// The field keeps the form made by Utils.CollapsePath, and that form is what gets
			// serialized; callers always see the Utils.ResolvePath result.
			get {return Utils.ResolvePath(FFileName);}
			set {FFileName = Utils.CollapsePath(value);}
		}

		[NonSerialized]
		private Boolean FWasReloaded = false;
        /// <summary>
        /// Загружен ли ресурс.
        /// </summary>
		public Boolean CheckResource
		{
            // True whenever a stream is held, even if the file has since changed or gone.
            get { return FResource != null; }
		}

		public Boolean WasReloaded
		{
            get { return FWasReloaded; }
            set { FWasReloaded = value; }
		}

		[NonSerialized]
        private System.IO.MemoryStream FResource = null;

		public System.IO.MemoryStream Resource
		{
			get { return FResource; }
			set { FResource = value;}
		}

		/// <summary>
		/// Returns true only when the file exists and is read with no exception; a missing file or
		/// any error leaves Resource null, dropping any stream held before.
		/// </summary>
		public Boolean LoadResource(String fileName)
		{
            System.IO.FileStream fs = null;
            Boolean ok = false;

            try
            {
                if (System.IO.File.Exists(fileName))
                {
                    fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    var ms = new System.IO.MemoryStream();

                    Byte[] bytes = new byte[40960];
                    Int32 readeBytes;

                    do
                    {
                        // The loop ends when Read returns 0; for a 100000-byte file the reads give
                        // 40960, 40960, 18080, then 0, and the last Write adds nothing.
                        readeBytes = fs.Read(bytes, 0, 40960);
                        ms.Write(bytes, 0, readeBytes);
                    } while (readeBytes > 0);

                    FResource = ms;
                    ok = true;
                }
                else FResource = null;
            }
            catch (Exception) { FResource = null; }
            finally {if (fs != null) fs.Close(); }

            return ok;
		}

        public Boolean LoadResource()
        {
            return LoadResource(FileName);
        }

        public Boolean SaveResource()
        {
            return SaveResource(FileName);
        }

        /// <summary>
        /// Returns false without touching the disk when nothing is loaded; any exception is
        /// swallowed and also yields false.
        /// </summary>
        public Boolean SaveResource(String fileName)
        {
            Boolean res = false;

            if (FResource != null)
            {
                System.IO.FileStream fs = null;
                try
                {
                    var directory = System.IO.Path.GetDirectoryName(fileName);
                    // A bare file name has an empty directory part, so nothing is created and the
                    // file goes to the current directory.
                    if (!String.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }

                    fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    // GetBuffer can be longer than the data, so only Length bytes are written; a
                    // stream whose buffer cannot be exposed throws here and the save returns
                    // false.
                    var bytes = FResource.GetBuffer();
                    fs.Write(bytes, 0, (int)FResource.Length);
                    fs.Flush();
                    res = true;
                }
                catch (Exception) { }
                finally { if (fs != null) fs.Close(); }
            }

            return res;
        }
	}

}
