/*
 * Reads game design tables from one binary TextAsset found through Unity Resources. The shared
 * GameDesign instance owns two file objects, FileLevelDesign and FileLeaderBoard, and each file
 * owns sheets built with a fixed byte offset into that asset. LoadAllData calls each file's Load,
 * which calls each sheet's Load. A sheet load fetches the asset, seeks to the sheet's offset,
 * reads a two-Int32 header and then that many rows into its _propertyDetail array. UnLoadAllData
 * clears each sheet so it can be read again. Sheets take the asset path from Instance, so
 * SetPathLoad must be called on Instance before loading.
 */
using UnityEngine;
using System.IO;

// Define data

public class GameDesign
{
	//Global value ---------------------------------
	public bool	_hasLoadAll;

	//File header ----------------------------------
	//Files
	public FileLevelDesign _FileLevelDesign;
	/// <summary>
	/// Created in the constructor together with _FileLevelDesign, and always loaded and unloaded
	/// alongside it.
	/// </summary>
	public FileLeaderBoard _FileLeaderBoard;

	/// <summary>
	/// This prefix is read when each sheet loads, so changing it after a successful LoadAllData has
	/// no effect until UnLoadAllData runs and the data is loaded again.
	/// </summary>
	private string _pathLoad;

	private static object syncRoot = new object();
	/// <summary>
	/// volatile makes the instance written inside the lock visible to threads that later read the
	/// field.
	/// </summary>
	private static volatile GameDesign _this;

	//Manager ----------------------------------
	public GameDesign(){
		// The two file objects only record their sheets' offsets here; no data is read until
		// LoadAllData.
		SetPathLoad(string.Empty);
		_FileLevelDesign = new FileLevelDesign();
		_FileLeaderBoard = new FileLeaderBoard();
	}

	/**
	 * Set Path Load
	 */
	public void SetPathLoad(string path){
		// No separator is added between the prefix and the asset name, so a folder prefix must end
		// with '/'.
		_pathLoad = path;
	}
	
	/**
	 * Load all Data
	 */
	public void LoadAllData(){
		// Loaded tables are kept: a sheet can read again only after UnLoadAllData.
		if ( _hasLoadAll ) {
			return;
		}
		// The level design file loads before the leaderboard. If either load throws, _hasLoadAll
		// stays false and the next call runs again, while any sheet that already read its rows
		// skips the read because its totalData is nonzero.
		_FileLevelDesign.Load();
		_FileLeaderBoard.Load();
		_hasLoadAll = true;
	}
	
	/**
	 * UnLoad all Data
	 */
	public void UnLoadAllData(){
		// Every sheet's counts drop to zero here, which is what lets the next LoadAllData read the
		// asset again.
		_FileLevelDesign.UnLoad();
		_FileLeaderBoard.UnLoad();
		_hasLoadAll = false;
	}

	/// <summary>
	/// The prefix is joined directly to the asset name; for example, SetPathLoad("Data/") makes
	/// this return "Data/GameDesign".
	/// </summary>
	public string GetPathLoad(){
		return _pathLoad + "GameDesign";
	}
	
	//Property --------------------------
	/**
	 * Instance : SINGLETON
	 */
	public static GameDesign Instance{
		// The lock is taken on every get, not just the first. The first caller constructs the
		// single instance and every later caller receives that same object.
		get{
			lock(syncRoot){
				if ( _this == null ) {
					_this = new GameDesign();
				}
			}
			return _this;
		}
		// The setter is empty, so assigning to Instance is ignored and the existing object stays.
		set{}
	}
	
	//Inside Class -----------------
	/*
     * 
	 * HƯỚNG DẪN : 
	 * 	1. Tạo 1 file kế thừa ClassFile, trong file này
	 * 		1.1. Tạo các Sheet... kế thừa ClassSheet, trong các Sheet này:
	 * 			1.1.1 : Khai báo Total --> Số Property
	 *			1.1.2 : ClassSheet(int byte)  ... ClassSheet(0);
	 *			1.1.3 : Tạo hàm LoadSheet
	 *		1.2. Tạo các PropertyDetail kế thừa ClassProperty mô tả property
	 * 
	 * 	DONE.... -->
	 * 
	 * 	ĐÃ ĐỊNH NGHĨA REF SẴN TRONG GameDesign , CẦN :
	 * 		2.1 : Khởi tạo đối tượng trong contructor
	 * 		2.2 : SetPath ... nếu cần
	 * 		2.2 : Thêm Unload && Load
	 */
	public class ClassFile{
		public ClassFile(){}
		/// <summary>
		/// Does nothing in the base class; each file overrides it to load its sheets.
		/// </summary>
		public virtual void Load(){}
		/// <summary>
		/// Forces a full garbage collection. File subclasses call this last, after their sheets
		/// have released their arrays.
		/// </summary>
		public virtual void UnLoad(){System.GC.Collect();}
	}
	/// <summary>
	/// One table stored at a fixed byte offset in the shared asset. A subclass Load calls base.Load
	/// first to read the header and leave the reader just past it, then reads totalData rows.
	/// </summary>
	public class ClassSheet{
		protected int			beginByte;
		/// <summary>
		/// A new reader is made on each load that reads the asset. The subclass closes it after
		/// reading its rows.
		/// </summary>
		protected BinaryReader	reader;

		/// <summary>
		/// The first Int32 of the sheet header.
		/// </summary>
		public int				totalAtribute;
		/// <summary>
		/// The second Int32 of the header, which is the number of rows. A value of zero also means
		/// the sheet is not loaded.
		/// </summary>
		public int				totalData;

		public ClassSheet(int beginByte){
			this.beginByte = beginByte;
			this.totalAtribute = 0;
			this.totalData = 0;
		}

		public virtual void Load(){
			// A sheet that already holds rows skips the read. One whose header gave zero rows
			// reads the asset again on every call.
			if ( totalData == 0 ) {
				// If no asset exists at this path, Resources.Load returns null and reading .bytes
				// throws.
				TextAsset	txtAsset = Resources.Load<TextAsset>(GameDesign.Instance.GetPathLoad());
				MemoryStream stream = new MemoryStream(txtAsset.bytes);
				reader = new BinaryReader(stream);
			// Each sheet loads the whole asset into its own memory stream and then jumps to its
			// own offset, so the sheets do not depend on each other's read position.
			reader.BaseStream.Seek(beginByte, SeekOrigin.Begin);
			// The header is two Int32 values, the attribute count followed by the row count.
			totalAtribute		= reader.ReadInt32();
			totalData			= reader.ReadInt32();
			}
		}

		/// <summary>
		/// Only the counts are reset here; the subclass clears its own array before calling this.
		/// </summary>
		public virtual void UnLoad(){
			totalAtribute		= 0;
			totalData			= 0;
		}
	}
	/// <summary>
	/// An empty base class for the row types of every sheet.
	/// </summary>
	public class ClassProperty{
		public ClassProperty(){}
	}

	/**
	 * * CLASS SHEET *
	 * 
	 * Cac lop con se ke thua clas nay:
	 * - clas nay se chua 1 mang cac thuoc tinh.
	 * - constructer: Property(int index):  -> khoi tao mang voi so luong thuoc tinh
	 * - Load byte(seek(index))
	 */
	#region _FILE_ : Level Design

	public class FileLevelDesign : ClassFile
	{
		public SheetGeneral _SheetGeneral;
		public SheetLevel_Speed _SheetLevel_Speed;
		/// <summary>
		/// The five level sheets appear in the same order as the GAME_LEVEL_* indices in
		/// GameDefineConst.
		/// </summary>
		public SheetSapa _SheetSapa;
		public SheetMekong _SheetMekong;
		public SheetHaLong _SheetHaLong;
		public SheetHaNoi _SheetHaNoi;
		public SheetHCM _SheetHCM;
		//-------------------------
		//Khởi tạo đối tượng 
		public FileLevelDesign(){
			// Each number is the byte position of that sheet's header in the shared asset. If the
			// asset's layout changes, these offsets must change with it.
			_SheetGeneral = new SheetGeneral(0);
			_SheetLevel_Speed = new SheetLevel_Speed(200);
			_SheetSapa = new SheetSapa(262);
			_SheetMekong = new SheetMekong(326);
			_SheetHaLong = new SheetHaLong(390);
			_SheetHaNoi = new SheetHaNoi(454);
			_SheetHCM = new SheetHCM(518);
		}
		//-------------------------
		public override void Load(){
			// base.Load does nothing. The sheets then load one by one in increasing offset order,
			// and each opens the asset separately.
			base.Load ();
			_SheetGeneral.Load();
			_SheetLevel_Speed.Load();
			_SheetSapa.Load();
			_SheetMekong.Load();
			_SheetHaLong.Load();
			_SheetHaNoi.Load();
			_SheetHCM.Load();
			
		}
		public override void UnLoad(){
			_SheetGeneral.UnLoad();
			_SheetLevel_Speed.UnLoad();
			_SheetSapa.UnLoad();
			_SheetMekong.UnLoad();
			_SheetHaLong.UnLoad();
			_SheetHaNoi.UnLoad();
			_SheetHCM.UnLoad();
			// The base call comes last, so its garbage collection runs after every sheet has
			// dropped its rows.
			base.UnLoad ();
		}
		//--------------------------------
		//SHEET

		public class SheetGeneral : ClassSheet
		{
			/// <summary>
			/// Stays null until a Load finds at least one row, and is set back to null by UnLoad.
			/// </summary>
			public PropertyDetail[] _propertyDetail;		
			public SheetGeneral(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				// When the header reports zero rows, no rows are read and _propertyDetail keeps
				// its previous value.
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
// The reads must follow the byte layout exactly: an Int32 ID, then Name, then three Int32 values,
// then Comment. A string is an Int16 character count followed by that many characters, so a count
// of 4 reads 4 characters.
this._propertyDetail[k].ID = this.reader.ReadInt32();
this._propertyDetail[k].Name = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].Value_Easy = this.reader.ReadInt32();
this._propertyDetail[k].Value_Normal = this.reader.ReadInt32();
this._propertyDetail[k].Value_Hard = this.reader.ReadInt32();
this._propertyDetail[k].Comment = new string(this.reader.ReadChars(this.reader.ReadInt16()));

					}
					// Closing the BinaryReader also closes the MemoryStream underneath it.
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				// _propertyDetail is null before a Load, or after one that found no rows.
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
						// Clears the strings before the array is released.
						_propertyDetail[i].Name = null;
this._propertyDetail[i].Comment = null;

					}
				// base.UnLoad then sets totalData to zero, so the next Load reads the asset again.
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public int ID{get; set;}
public string Name{get; set;}
public int Value_Easy{get; set;}
public int Value_Normal{get; set;}
public int Value_Hard{get; set;}
public string Comment{get; set;}

			}
		
		}
		/// <summary>
		/// Each row is a length-prefixed Map string followed by Speed.
		/// </summary>
		public class SheetLevel_Speed : ClassSheet
		{
			public PropertyDetail[] _propertyDetail;		
			public SheetLevel_Speed(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
this._propertyDetail[k].Map = new string(this.reader.ReadChars(this.reader.ReadInt16()));
// ReadSingle reads 4 bytes as a little-endian IEEE 754 float.
this._propertyDetail[k].Speed = this.reader.ReadSingle();

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].Map = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string Map{get; set;}
public float Speed{get; set;}

			}
		
		}
		/// <summary>
		/// Each row is a length-prefixed GameMode string followed by three Int32 values in the
		/// order SegEasy, SegMedium, SegHard.
		/// </summary>
		public class SheetSapa : ClassSheet
		{
			public PropertyDetail[] _propertyDetail;		
			public SheetSapa(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
this._propertyDetail[k].GameMode = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].SegEasy = this.reader.ReadInt32();
this._propertyDetail[k].SegMedium = this.reader.ReadInt32();
this._propertyDetail[k].SegHard = this.reader.ReadInt32();

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].GameMode = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string GameMode{get; set;}
public int SegEasy{get; set;}
public int SegMedium{get; set;}
public int SegHard{get; set;}

			}
		
		}
		/// <summary>
		/// Same row layout as SheetSapa; only the offset passed to the constructor is different.
		/// </summary>
		public class SheetMekong : ClassSheet
		{
			public PropertyDetail[] _propertyDetail;		
			public SheetMekong(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
this._propertyDetail[k].GameMode = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].SegEasy = this.reader.ReadInt32();
this._propertyDetail[k].SegMedium = this.reader.ReadInt32();
this._propertyDetail[k].SegHard = this.reader.ReadInt32();

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].GameMode = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string GameMode{get; set;}
public int SegEasy{get; set;}
public int SegMedium{get; set;}
public int SegHard{get; set;}

			}
		
		}
		/// <summary>
		/// Same row layout as SheetSapa, read from its own offset.
		/// </summary>
		public class SheetHaLong : ClassSheet
		{
			public PropertyDetail[] _propertyDetail;		
			public SheetHaLong(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
this._propertyDetail[k].GameMode = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].SegEasy = this.reader.ReadInt32();
this._propertyDetail[k].SegMedium = this.reader.ReadInt32();
this._propertyDetail[k].SegHard = this.reader.ReadInt32();

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].GameMode = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string GameMode{get; set;}
public int SegEasy{get; set;}
public int SegMedium{get; set;}
public int SegHard{get; set;}

			}
		
		}
		/// <summary>
		/// Same row layout as SheetSapa, read from its own offset.
		/// </summary>
		public class SheetHaNoi : ClassSheet
		{
			public PropertyDetail[] _propertyDetail;		
			public SheetHaNoi(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
this._propertyDetail[k].GameMode = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].SegEasy = this.reader.ReadInt32();
this._propertyDetail[k].SegMedium = this.reader.ReadInt32();
this._propertyDetail[k].SegHard = this.reader.ReadInt32();

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].GameMode = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string GameMode{get; set;}
public int SegEasy{get; set;}
public int SegMedium{get; set;}
public int SegHard{get; set;}

			}
		
		}
		/// <summary>
		/// Same row layout as SheetSapa, read from its own offset.
		/// </summary>
		public class SheetHCM : ClassSheet
		{
			public PropertyDetail[] _propertyDetail;		
			public SheetHCM(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
this._propertyDetail[k].GameMode = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].SegEasy = this.reader.ReadInt32();
this._propertyDetail[k].SegMedium = this.reader.ReadInt32();
this._propertyDetail[k].SegHard = this.reader.ReadInt32();

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].GameMode = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string GameMode{get; set;}
public int SegEasy{get; set;}
public int SegMedium{get; set;}
public int SegHard{get; set;}

			}
		
		}

	}

	#endregion

	#region _FILE_ : Leader Board

	/// <summary>
	/// Its only sheet lives in the same asset as the level design sheets, at an offset past the
	/// last of them.
	/// </summary>
	public class FileLeaderBoard : ClassFile
	{
		public SheetiOS _SheetiOS;
		//-------------------------
		//Khởi tạo đối tượng 
		public FileLeaderBoard(){
			// 582 is this sheet's header position in the shared asset. It has to stay in step with
			// the asset's layout.
			_SheetiOS = new SheetiOS(582);
		}
		//-------------------------
		public override void Load(){
			base.Load ();
			// Like each level sheet, this loads the asset again and seeks on its own.
			_SheetiOS.Load();
			
		}
		public override void UnLoad(){
			_SheetiOS.UnLoad();
			base.UnLoad ();
		}
		//--------------------------------
		//SHEET

		public class SheetiOS : ClassSheet
		{
			/// <summary>
			/// Each row holds two strings, and both are length-prefixed like every other string in
			/// the asset.
			/// </summary>
			public PropertyDetail[] _propertyDetail;		
			public SheetiOS(int beginByte) : base (beginByte)		{}
			public override void Load ()
			{
				base.Load ();
				if ( this.totalData > 0 ) {
					this._propertyDetail = new PropertyDetail[totalData];
					for(int k=0;k<_propertyDetail.Length;k++){
						this._propertyDetail[k] = new PropertyDetail();
// The order matters: Leaderboard_ID is read before GG_Leaderboard_ID, matching the byte layout.
this._propertyDetail[k].Leaderboard_ID = new string(this.reader.ReadChars(this.reader.ReadInt16()));
this._propertyDetail[k].GG_Leaderboard_ID = new string(this.reader.ReadChars(this.reader.ReadInt16()));

					}
					this.reader.Close();
				}
			}
			public override void UnLoad ()
			{
				// Both strings are cleared before the array is dropped, and base.UnLoad then
				// zeroes the counts so the sheet can be loaded again.
				for (int i = 0; _propertyDetail != null && i < _propertyDetail.Length; ++i) {
		_propertyDetail[i].Leaderboard_ID = null;
_propertyDetail[i].GG_Leaderboard_ID = null;

					}
				this._propertyDetail = null;
				base.UnLoad ();
			}
			
			// Lop chua mo ta cac thuoc tinh trong Sheet
			public class PropertyDetail : ClassProperty
			{
				public PropertyDetail(){}
public string Leaderboard_ID{get; set;}
public string GG_Leaderboard_ID{get; set;}

			}
		
		}

	}

	#endregion
	

	
}
