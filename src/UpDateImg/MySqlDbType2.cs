global using MySqlDbType2 = MySql.Data.MySqlClient.MySqlDbType;
