using System;

public static class DateTime_Db_Extensions
{
	//---------
	// db_now
	//---------
	public static DateTime db_now( this DateTime datetime )
	{
		DateTime now = DateTime.Now;
		return new DateTime( now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second ); // cu precizia la secunda pentru ca in DB nu avem milisecunda
	}
}//static class DateTime_Db_Extensions
