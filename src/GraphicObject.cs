namespace PoRoBa
{
	public class GraphicObject
	{
		private GAPIimage pic;      
		private byte imageOffset;
		public GraphicObject(GAPIimage pic)
		{			
			this.pic = pic;
			// Next's upper bound is exclusive, so the offset is between 0 and 4.
			imageOffset = (byte)(Constants.randomizer.Next(0, 5));						
		}

		/// <summary>
		///  returns the pix that belongs to this object
		/// </summary>
		/// <returns>the pix that belongs to this object</returns>
		public GAPIimage getPic() 
		{
			// The offset is applied on every call, so this object's own start delay is set on the
			// image each time it is handed out.
			pic.StartDelay = imageOffset;
			return pic;
		}
	}
}
