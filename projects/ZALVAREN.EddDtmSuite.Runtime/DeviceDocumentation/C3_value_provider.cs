/*
 * Defines the XML-serializable object tree that carries device data and its navigation layout. A
 * Navigation root holds device results, a tree of NavPages that each list their own results and
 * child pages, and one shared picture list. Each collection is a CollectionBase wrapper keyed by
 * Name: the string indexer replaces the first entry with that name or appends, while Add refuses a
 * name already present. An ElementResult can carry array data as columns, each holding rows of
 * further ElementResults. A Picture keeps its Image out of field-based serialization and passes
 * through XmlSerializer as a hex string whose image format comes from the suffix of Text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Drawing;
using System.Collections;
using System.Diagnostics;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDocumentation
{
    #region "Serializable Types"

    #region NavigationOutline
    /// <summary>
    /// Root object for XmlSerializer; after the public parameterless constructor, which
    /// XmlSerializer also calls, none of its three collections is null.
    /// </summary>
    [Serializable()]
    public class Navigation
    {
        //data not visibile for navigationsttructur, containing the actual data from device
        [XmlArrayItem(typeof(ElementResult))]
        public ElementResultCollection DeviceData;

        /// <summary>
        /// The null initializer runs first and the constructor then replaces it, so a new
        /// Navigation starts with an empty page list.
        /// </summary>
        [XmlArrayItem(typeof(NavPage))]
        public NavPageCollection Items = null;

        //store all picture only here instead of connecting them directly to a navPage...each navPage can have multiple pictures....reference a picture with name and/or index in NavPages

        //every picture must individually serializable .... to be able to regenerate the pictures from  serialized data and show them properly represented in the Value-Provider
        [XmlArrayItem(typeof(Picture))]
        public PictureCollection Pictures;

        
        public Navigation()
        {
            DeviceData = new ElementResultCollection();
            Items = new NavPageCollection();
            Pictures = new PictureCollection();
        }
    }
        
    /// <summary>
    /// Typed page list on CollectionBase; names stay unique only through Add, because Insert and
    /// the int indexer store whatever they are given.
    /// </summary>
    [Serializable()]
    public class NavPageCollection : CollectionBase
    {
        /// <summary>
        /// Positional access; an index outside 0..Count-1 throws ArgumentOutOfRangeException from
        /// CollectionBase, and set does not check the new page's Name against the others.
        /// </summary>
        public NavPage this[int index]
        {
            get { return ((NavPage)List[index]); }
            set { List[index] = value; }
        }
        /// <summary>
        /// Looks pages up by Name with ordinal, case-sensitive == comparison; get returns the first
        /// match or null. Set replaces the first page with that name, else appends, so it works as
        /// add-or-update, and the stored page's own Name is not checked against the key.
        /// </summary>
        public NavPage this[string name]
        {
            get { return (GetItemByName(name)); }
            set
            {
                for (int i = 0; i < this.List.Count; i++)
                {
                    if (((NavPage)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }
                }

                this.List.Add(value);
            }
        }


        /// <summary>
        /// Adds only when no page has the same Name and returns the new index. A duplicate is not
        /// added: Debug.Assert reports it in debug builds only, and 0 is returned, which is also
        /// the index a first Add gets, so use Contains or GetItemByName to learn whether the page
        /// went in. A null page throws on value.Name.
        /// </summary>
        public int Add(NavPage value)
        {
            if ((GetItemByName(value.Name))== null)
                return (List.Add(value));
            else
            {
                Debug.Assert(false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Name);
                return (0);
            }
        }


        /// <summary>
        /// IndexOf, Remove and Contains match the same object instance, not a page with an equal
        /// Name, since NavPage does not override Equals.
        /// </summary>
        public int IndexOf(NavPage value)
        {
            return (List.IndexOf(value));
        }


        /// <summary>
        /// Inserts at the given position without the duplicate-name check that Add makes.
        /// </summary>
        public void Insert(int index, NavPage value)
        {
            List.Insert(index, value);
        }


        public void Remove(NavPage value)
        {
            List.Remove(value);
        }


        public bool Contains(NavPage value)
        {
            // If value is not found in the CollectionBase, false is
            // returned; otherwise, true is returned.
            return (List.Contains(value));
        }


        /// <summary>
        /// Linear scan where the first match wins; a null name matches a page whose Name is null.
        /// Returns null when nothing matches, which Add relies on to detect duplicates.
        /// </summary>
        public NavPage GetItemByName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((NavPage)List[i]).Name == name)
                    return ((NavPage)List[i]);
            }

            return null;
        }

    }
    

    /// <summary>
    /// One node in the navigation tree: ChildNavPages nests further pages and Items lists the
    /// results shown on this page.
    /// </summary>
    [Serializable()]
    public class NavPage
    {


        [XmlArrayItem(typeof(NavPage))]
        public NavPageCollection ChildNavPages;
        [XmlArrayItem(typeof(ElementResult))]
        public ElementResultCollection Items;

        private string name;

        [XmlAttribute]
        public string Name        //unique name of page
        {
            get { return name; }
            set { name = value; }
        }

        string text;
        [XmlAttribute]
        public string Text        //Text-ID (Translated depending on current language)
        {
            get { return text; }
            set { text = value; }
        }


        /// <summary>
        /// tabPosPercent starts at -1 and splitPageAllowed at false unless the XML being read
        /// supplies these attributes.
        /// </summary>
        int tabPosPercent;
        bool splitPageAllowed;


        [XmlAttribute]
        public int TabPosPercent        
        {
            get { return tabPosPercent; }
            set { tabPosPercent = value; }
        }

        [XmlAttribute]
        public bool SplitPageAllowed  //true: allow that NavPage can be split into smaller pages  - determine in INI file
        {
            get { return splitPageAllowed; }
            set { splitPageAllowed = value; }
        }

        


        public NavPage()
        {
            ChildNavPages = new NavPageCollection();
            Items = new ElementResultCollection();
            
            tabPosPercent = -1;

            splitPageAllowed = false;
        }
        

    }

    #endregion

    #region Collection


    /// <summary>
    /// Same name-keyed pattern as NavPageCollection; Navigation.DeviceData and NavPage.Items use
    /// it.
    /// </summary>
    [Serializable()]
    public class ElementResultCollection : CollectionBase
    {
        public ElementResult this[int index]
        {
            get { return ((ElementResult)List[index]); }
            set { List[index] = value; }
        }
        public ElementResult this[string name]
        {
            get { return (GetItemByName(name)); }
            set
            {
                for (int i = 0; i < this.List.Count; i++)
                {
                    if (((ElementResult)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }                    
                }

                this.List.Add(value);
            }
        }
        

        /// <summary>
        /// A duplicate Name is not added and 0 is returned; unlike the other collections here, this
        /// one only writes a Debug trace line, so a duplicate never raises an assert.
        /// </summary>
        public int Add(ElementResult value)
        {
            if (GetItemByName(value.Name) == null)
                return (List.Add(value));
            else
            {
                System.Diagnostics.Debug.WriteLine("Item already in Collection; Class:" + this.GetType().Name + " Item:" + value.Name);
                return (0);
            }
        }

        
        public int IndexOf(ElementResult value)
        {
            return (List.IndexOf(value));
        }

        
        public void Insert(int index, ElementResult value)
        {
            List.Insert(index, value);
        }

        
        public void Remove(ElementResult value)
        {
            List.Remove(value);
        }

        
        public bool Contains(ElementResult value)
        {
            // If value is not found in the CollectionBase, false is
            // returned; otherwise, true is returned.
            return (List.Contains(value));
        }
        
        /// <summary>
        /// Linear scan by Name, first match or null.
        /// </summary>
        public ElementResult GetItemByName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((ElementResult)List[i]).Name == name)
                    return ((ElementResult)List[i]);                
            }

            return null;
        }

    }


    /// <summary>
    /// One named result: display text, value, visibility and sync flags, a Picture string,
    /// description, message, and for array-shaped results the columns in ArrayElements.
    /// </summary>
    [Serializable()]
    public class ElementResult
    {

        /// <summary>
        /// A new instance has no null strings, Visible is true and ArrayElements is null.
        /// </summary>
        public ElementResult()
        {
            resultValue = string.Empty;
            visible = true;
            name = string.Empty;
            text = string.Empty;
            picture = string.Empty;
            description = string.Empty;
            arrayElements = null;
            synchronized = false;
            message = string.Empty;
        }

        /// <summary>
        /// Fills Name, Text and Value from the arguments; Message is not assigned, so it stays null
        /// while the other strings are empty. Example: new ElementResult("p1", "Pressure", "4.2")
        /// has Picture equal to "" but Message null.
        /// </summary>
        public ElementResult(string sName, string sText, string sValue)
        {
            resultValue = sValue;
            visible = true;
            name = sName;
            text = sText;
            picture = string.Empty;
            description = string.Empty;
            arrayElements = null;
            synchronized = false;
        }

        /// <summary>
        /// resultValue backs Value; name and text are declared after the Name and Text properties
        /// that use them.
        /// </summary>
        private string resultValue;
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string name;
        [XmlAttribute]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        private string text;
        [XmlAttribute]
        public
        string Value
        {
            get { return resultValue; }
            set { resultValue = value; }
        }
        
        private bool visible;
        [XmlAttribute]
        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }


        private bool synchronized;
        [XmlAttribute]
        public bool Synchronized
        {
            get { return synchronized; }
            set { synchronized = value; }
        }


        private string picture;
        [XmlElement]
        public string Picture
        {
            get { return picture; }
            set { picture = value; }
        }


        private string description;
        [XmlElement]
        public string Description
        {
            get { return description; }
            set { description = value; }
        }


        private string message;
        [XmlAttribute]
        public string Message
        {
            get { return message; }
            set { message = value; }
        }


        /// <summary>
        /// Null unless set; holds the columns of array data, each column with its own rows.
        /// </summary>
        private ElementArrayResultCollection arrayElements;
        [XmlArrayItem(typeof(ArrayColumn))]
        public ElementArrayResultCollection ArrayElements
        {
            get { if (arrayElements == null ) return null; else return arrayElements; }
            // Stores the collection as passed, so assigning null clears it and the getter returns
            // null again.
            set 
            {
                if (arrayElements == null)
                    arrayElements = new ElementArrayResultCollection();
                arrayElements = value;
            }
        }
        
    }

    /// <summary>
    /// Columns of an array result, keyed by column Name, with the same add-or-update indexer and
    /// duplicate-refusing Add as the other collections.
    /// </summary>
    [Serializable()]
    public class ElementArrayResultCollection : CollectionBase
    {
        public ArrayColumn this[int index]
        {
            get { return ((ArrayColumn)List[index]); }
            set { List[index] = value; }
        }
        public ArrayColumn this[string name]
        {
            get { return (GetItemByName(name)); }
            set
            {                
                for (int i = 0; i < this.List.Count; i++)
                {
                    if (((ArrayColumn)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }                    
                }

                this.List.Add(value);
            }
        }
        


        public int Add(ArrayColumn value)
        {
            if (GetItemByName(value.Name) == null)
                return (List.Add(value));
            else
            {
                Debug.Assert(false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Name);
                return (0);
            }
        }


        public int IndexOf(ArrayColumn value)
        {
            return (List.IndexOf(value));
        }


        public void Insert(int index, ArrayColumn value)
        {
            List.Insert(index, value);
        }


        public void Remove(ArrayColumn value)
        {
            List.Remove(value);
        }


        public bool Contains(ArrayColumn value)
        {
            // If value is not found in the CollectionBase, false is
            // returned; otherwise, true is returned.
            return (List.Contains(value));
        }
        
        public ArrayColumn GetItemByName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((ArrayColumn)List[i]).Name == name)
                    return ((ArrayColumn)List[i]);                
            }

            return null;
        }

    }

    /// <summary>
    /// One column of array data: Name and Text describe it and Rows holds one ElementResult per
    /// row.
    /// </summary>
    [Serializable()]
    public class ArrayColumn
    {
        string name;
        string text;

        ElementArrayRowCollection rows;

        /// <summary>
        /// Name and Text stay null here, but Rows is always a new empty collection after either
        /// constructor.
        /// </summary>
        public ArrayColumn()
        {
            name = null;
            text = null;
            rows = new ElementArrayRowCollection();
        }
        public ArrayColumn(string sName, string sText)
        {
            name = sName;
            text = sText;
            rows = new ElementArrayRowCollection();
        }

        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        [XmlAttribute]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }


        [XmlArrayItem(typeof(ElementResult))]
        public ElementArrayRowCollection Rows
        {
            get { return (rows); }
            set { rows = (value); }
        }
    }

    /// <summary>
    /// Rows of one column, keyed by each ElementResult's Name; its own Name property is separate
    /// from the names of the items.
    /// </summary>
    [Serializable()]
    public class ElementArrayRowCollection : CollectionBase
    {

        private string name;
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        public ElementResult this[int index]
        {
            get { return ((ElementResult)List[index]); }
            set { List[index] = value; }
        }
        public ElementResult this[string name]
        {
            get { return (GetItemByName(name)); }
            set
            {
                for (int i = 0; i < this.List.Count; i++)
                {
                    if (((ElementResult)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }
                }

                this.List.Add(value);
            }
        }



        /// <summary>
        /// Duplicate Names are refused with a debug assert and a return of 0, as in the other
        /// collections.
        /// </summary>
        public int Add(ElementResult value)
        {
            if (GetItemByName(value.Name) == null)
                return (List.Add(value));
            else
            {
                Debug.Assert(false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Name);
                return (0);
            }
        }


        public int IndexOf(ElementResult value)
        {
            return (List.IndexOf(value));
        }


        public void Insert(int index, ElementResult value)
        {
            List.Insert(index, value);
        }


        public void Remove(ElementResult value)
        {
            List.Remove(value);
        }


        public bool Contains(ElementResult value)
        {
            // If value is not found in the CollectionBase, false is
            // returned; otherwise, true is returned.
            return (List.Contains(value));
        }

        /// <summary>
        /// Linear scan by Name, first match or null.
        /// </summary>
        public ElementResult GetItemByName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((ElementResult)List[i]).Name == name)
                    return ((ElementResult)List[i]);
            }

            return null;
        }
    }


    /// <summary>
    /// need the collection since we want to a pictures not to each elementResult, but to each navPage / but only once - und we want navPage to reference only by integer/name...
    /// </summary>
    [Serializable()]
    public class PictureCollection : CollectionBase
    {
        /// <summary>
        /// Int index gets a picture by position; string index finds it by Name, and its setter
        /// replaces the first match or appends.
        /// </summary>
        public Picture this[int index]
        {
            get { return ((Picture)this.List[index]); }
            set { List[index] = value; }
        }
        public Picture this[string name]
        {
            get { return (GetItemByName(name)); }
            set
            {
                for (int i = 0; i < this.List.Count; i++)
                {
                    if (((Picture)List[i]).Name == name)
                    {
                        List[i] = value;
                        return;
                    }
                }

                this.List.Add(value);
            }
        }

        /// <summary>
        /// Refuses a Name already in the list, so each picture name appears once through Add.
        /// </summary>
        public int Add(Picture value)
        {
            if (GetItemByName(value.Name) == null)
                return (List.Add(value));
            else
            {
                Debug.Assert(false, "Item already in Collection", "Class:" + this.GetType().Name + " Item:" + value.Name);
                return (0);
            }
        }


        public int IndexOf(Picture value)
        {
            return (List.IndexOf(value));
        }


        public void Insert(int index, Picture value)
        {
            List.Insert(index, value);
        }


        public void Remove(Picture value)
        {
            List.Remove(value);
        }


        public bool Contains(Picture value)
        {
            // If value is not found in the CollectionBase, false is
            // returned; otherwise, true is returned.
            return (List.Contains(value));
        }

        /// <summary>
        /// Linear scan by Name; returns the first match or null.
        /// </summary>
        public Picture GetItemByName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                if (((Picture)List[i]).Name == name)
                    return ((Picture)List[i]);
            }

            return null;
        }

    }
    #endregion

    #region picture
    [Serializable()]
    public partial class Picture
    {
        /// <summary>
        /// Only name and text reach the XML as attributes; the image itself goes through
        /// PictureAsBytes.
        /// </summary>
        string name;
        string text;
                
        /// <summary>
        /// [NonSerialized] keeps the Image out of field-based serialization, and XmlSerializer does
        /// not read private fields either, so the image reaches XML only through PictureAsBytes.
        /// </summary>
        [NonSerialized]
        Image picture;       //the picture itself - shall be stored seperatelly (not in xml-file)...just need reference name...
        
        public Picture()
        {
            picture = null;
        }

        /// <summary>
        /// Name and Text stay null until set; because Text picks the save format, a picture with no
        /// Text is written as PNG.
        /// </summary>
        public Picture(Image img)
        {
            picture = img;
        }

        public Image GetPicture()
        {
            return picture;
        }

        public void SetPicture(Image pic)
        {
            picture = pic;
        }


        /// <summary>
        /// serialize the picture as a byte representation....store file-suffix of image in text
        /// </summary>
       
        [XmlElement]
        public string PictureAsBytes
        {
            // Reading this property runs serializePicture on the current image, so XmlSerializer
            // encodes the image again each time it writes the object. With no image set, it is
            // null and the element is left out.
            get { return (serializePicture(this.picture)); }

            // XmlSerializer calls this when reading the element; the string goes to
            // deserializePicture and whatever it returns becomes the image.
            set 
            {
                picture = deserializePicture(value);
            }
        }


        /// <summary>
        /// Returns null when there is no image; otherwise saves the image into a memory stream in a
        /// format chosen by Text and hex-encodes the bytes.
        /// </summary>
        private string serializePicture(Image img)
        {
            string data = "" ;

            if (img == null)
                return null;

            MemoryStream ms = new MemoryStream();

            // The format comes from the suffix of Text, not from the image's own format. If Text
            // is null, it is treated as empty. Any suffix not listed falls back to PNG.
            string text = this.text ?? string.Empty;
            // Suffixes are compared in lower case, so "LOGO.GIF" saves as GIF; ".jpeg" or ".tif"
            // match none of these and save as PNG.
            if (text.ToLower().EndsWith(".gif"))
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Gif);
            else if (text.ToLower().EndsWith(".bmp"))
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            else if (text.ToLower().EndsWith(".jpg"))
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            else if (text.ToLower().EndsWith(".tiff"))
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Tiff);
            else if (text.ToLower().EndsWith(".png"))
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            else
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);                

            byte[] imgBytes = ms.ToArray();

            StringBuilder sb = new StringBuilder();

            // Each byte becomes two lowercase hex digits with no separators: 10 gives "a", padded
            // to "0a", and 255 gives "ff", so the string is twice as long as the byte array.
            foreach (byte b in imgBytes)
                sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));

            data = sb.ToString();
           
            return data;

        }

    
        [XmlAttribute]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        
        /// <summary>
        /// Besides naming the picture for display, the suffix of Text picks the image format when
        /// PictureAsBytes is written, so it needs to be set before serializing.
        /// </summary>
        [XmlAttribute]
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

    }
        #endregion


    #endregion


}
