// Stand-in for the game's server (not part of the game): a plain HTTP server on 127.0.0.1 that answers
// the client's API calls from one small in-memory player seeded from the shipped master data.
//
// API (used by host/ and tests):
//   GameServer.Server server = GameServer.Server.Start( "<path>/src/Resources/MasterData/master.json" );
//   server.BaseUrl   -> "http://127.0.0.1:PORT/"  (the game's request URL; POST a JSON body { "command_name": ..., ... })
//   server.Player    -> the in-memory player state (read-only use by tests)
//   server.Maintenance = "text"  -> every API call answers maintenance (503) with that text until set back to null
//   server.RequiredVersion = "1.2.0" -> a call from an older client (its "ma-app-version" header) answers version up (426)
//   server.Player.Banned = true  -> the player's account is stopped: its authorize answers account ban (403)
//   server.Stop();
// Files served by GET: BaseUrl + "master" (the master data file), "manifest/raw" (no raw files listed), "manifest/asset" (one shared
//   bundle, "common", that the Download screen fetches and loads; its file "bundle/common.unity3d" is a placeholder: its name zlib-compressed,
//   since the engine stand-in opens any bundle file as blank placeholders; no art),
//   and BaseUrl + "page/NAME": a plain HTML page titled NAME (terms, help, support... opened in the web view).
// Every API answer is HTTP 200 with { "statusCode":200|error, "errorMessage":"", "serverTime":"yyyy-MM-dd HH:mm:ss", "result":{...} };
// an error is a statusCode other than 200 with the text in errorMessage (401 session, 409 data update, 503 maintenance...).
// One line per request answered is printed to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	/// <summary>An answer that is an error status.</summary>
	public class ApiError : Exception
	{
		public int Status;
		public ApiError( int _status, string _message ) : base( _message ) { this.Status = _status; }
	}

	public class Server
	{
		public const int STATUS_OK = 200;
		public const int STATUS_BAD_REQUEST = 400;
		public const int STATUS_SESSION_ERROR = 401;
		public const int STATUS_ACCOUNT_BAN = 403;
		public const int STATUS_NOT_FOUND = 404;
		public const int STATUS_DATA_UPDATE = 409;
		public const int STATUS_VERSION_UP = 426;
		public const int STATUS_MAINTENANCE = 503;

		private const string SessionCookie = "SESSIONID";

		private HttpListener listener;
		private Thread thread;
		private readonly object gate = new object();
		private readonly Dictionary< string, bool > sessions = new Dictionary< string, bool >();	// token -> authorized
		private int sessionCount;

		public string BaseUrl { get; private set; }
		public string MasterDataPath { get; private set; }
		public long MasterNo { get; private set; }
		public Player Player { get; private set; }
		public MasterData Master { get; private set; }
		/// <summary>While set, every API call answers maintenance (503) with this text.</summary>
		public string Maintenance { get; set; }
		/// <summary>The oldest application version served (null: any); an older client is told to update (426).</summary>
		public string RequiredVersion { get; set; }
		/// <summary>The commands answered so far, in order (tests read it to see what was sent).</summary>
		public readonly List< string > Commands = new List< string >();

		public static Server Start( string _masterDataPath )
		{
			Server server = new Server();
			server.MasterDataPath = _masterDataPath;
			server.Master = new MasterData( _masterDataPath );
			server.MasterNo = File.Exists( _masterDataPath ) ? long.Parse( File.GetLastWriteTimeUtc( _masterDataPath ).ToString( "yyyyMMddHHmmss" ) ) : 1;
			server.Player = new Player( server.Master );

			TcpListener probe = new TcpListener( IPAddress.Loopback, 0 );
			probe.Start();
			int port = ( ( IPEndPoint )probe.LocalEndpoint ).Port;
			probe.Stop();

			server.BaseUrl = "http://127.0.0.1:" + port + "/";
			server.listener = new HttpListener();
			server.listener.Prefixes.Add( server.BaseUrl );
			server.listener.Start();
			server.thread = new Thread( server.loop );
			server.thread.IsBackground = true;
			server.thread.Start();
			Console.WriteLine( "[server] listening on " + server.BaseUrl );
			return server;
		}

		public void Stop()
		{
			if( this.listener != null )
			{
				this.listener.Close();
				this.listener = null;
			}
		}

		private void loop()
		{
			while( this.listener != null && this.listener.IsListening )
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch( Exception )
				{
					return;
				}
				try
				{
					lock( this.gate )
					{
						this.answer( context );
					}
				}
				catch( Exception e )
				{
					Console.WriteLine( "[server] " + e.Message );
					try { context.Response.Abort(); } catch( Exception ) { }
				}
			}
		}

		private void answer( HttpListenerContext _context )
		{
			HttpListenerRequest request = _context.Request;
			string path = request.Url.AbsolutePath.Trim( '/' );

			if( request.HttpMethod == "GET" )
			{
				string body;
				if( path == "master" && File.Exists( this.MasterDataPath ) )
				{
					body = File.ReadAllText( this.MasterDataPath );
				}
				else if( path == "manifest/raw" )
				{
					body = "{\"bundles\":{}}";
				}
				else if( path == "manifest/asset" )
				{// 共通バンドル1つ(ダウンロード画面で取得, 優先度1)。p はダウンロード元(このサーバ)。
					body = Json.Write( new Dictionary< string, object > { { "bundles", new Dictionary< string, object > {
						{ "common", new Dictionary< string, object > { { "p", this.BaseUrl + "bundle" }, { "t", 1 }, { "size", CommonBundle.Length },
							{ "asset", "CommonFont" }, { "class", "UnityEngine.Font" }, { "sub", 0 }, { "c", 0 }, { "cp", 1 } } } } } } );
				}
				else if( path == "bundle/common.unity3d" )
				{
					Console.WriteLine( "[server] GET /" + path + " -> " + CommonBundle.Length + " bytes" );
					_context.Response.StatusCode = 200;
					_context.Response.ContentType = "application/octet-stream";
					_context.Response.ContentLength64 = CommonBundle.Length;
					_context.Response.OutputStream.Write( CommonBundle, 0, CommonBundle.Length );
					_context.Response.Close();
					return;
				}
				else if( path.StartsWith( "page/" ) && path.Length > 5 )
				{// 規約・ヘルプ・サポートなど WebView で開くページ: 名前だけの素の HTML。
					string name = WebUtility.HtmlEncode( path.Substring( 5 ) );
					body = "<html><head><title>" + name + "</title></head><body><h1>" + name + "</h1></body></html>";
				}
				else
				{
					Console.WriteLine( "[server] GET /" + path + " -> 404" );
					_context.Response.StatusCode = 404;
					_context.Response.Close();
					return;
				}
				Console.WriteLine( "[server] GET /" + path + " -> " + body.Length + " bytes" );
				write( _context.Response, body );
				return;
			}

			string text;
			using( StreamReader reader = new StreamReader( request.InputStream, Encoding.UTF8 ) )
			{
				text = reader.ReadToEnd();
			}
			Dictionary< string, object > param = Json.Parse( text ) as Dictionary< string, object >;
			if( param == null )
			{
				param = new Dictionary< string, object >();
			}
			string command = Json.Str( param, "command_name" );

			// セッション(クッキー)。
			Cookie cookie = request.Cookies[ SessionCookie ];
			string token = cookie != null && this.sessions.ContainsKey( cookie.Value ) ? cookie.Value : null;

			Dictionary< string, object > response = new Dictionary< string, object >();
			int status = STATUS_OK;
			string message = string.Empty;
			try
			{
				if( this.Maintenance != null )
				{
					throw new ApiError( STATUS_MAINTENANCE, this.Maintenance );
				}
				if( this.RequiredVersion != null && olderThan( request.Headers[ "ma-app-version" ], this.RequiredVersion ) )
				{
					throw new ApiError( STATUS_VERSION_UP, "新しいバージョンがあります。" );
				}
				bool open = command == "start" || command == "isReview" || command == "confirmName" || command == "signup" || command == "authorize" || command == "inheritance";
				if( command == "start" || ( open && token == null ) )
				{
					token = "S" + ( ++this.sessionCount ) + "-" + Guid.NewGuid().ToString( "N" );
					this.sessions[ token ] = false;
				}
				if( !open )
				{
					if( token == null || this.sessions[ token ] == false )
					{
						throw new ApiError( STATUS_SESSION_ERROR, "通信が切断されました。タイトルに戻ります。" );
					}
					string masterVersion = request.Headers[ "ma-master-version" ];
					long clientMasterNo;
					if( !string.IsNullOrEmpty( masterVersion ) && long.TryParse( masterVersion, out clientMasterNo ) && clientMasterNo < this.MasterNo )
					{
						response[ "masterNo" ] = this.MasterNo;
						response[ "masterUrl" ] = this.BaseUrl + "master";
						this.addManifests( response );
						throw new ApiError( STATUS_DATA_UPDATE, "データが更新されました。タイトルに戻ります。" );
					}
				}
				Handler handler;
				if( !Handlers.Table.TryGetValue( command, out handler ) )
				{
					throw new ApiError( STATUS_NOT_FOUND, "unknown command: " + command );
				}
				Call call = new Call( this, param, response );
				object result = handler( call );
				if( command == "authorize" )
				{
					this.sessions[ token ] = true;
				}
				response[ "result" ] = result;
			}
			catch( ApiError e )
			{
				status = e.Status;
				message = e.Message;
			}

			response[ "statusCode" ] = status;
			if( status != STATUS_OK || !response.ContainsKey( "errorMessage" ) )
			{
				response[ "errorMessage" ] = message;
			}
			response[ "serverTime" ] = Player.Now().ToString( "yyyy-MM-dd HH:mm:ss" );

			if( token != null )
			{
				Cookie session = new Cookie( SessionCookie, token, "/" );
				_context.Response.SetCookie( session );
			}
			Console.WriteLine( "[server] " + command + " -> " + status + ( message.Length > 0 ? " " + message : string.Empty ) );
			lock( this.Commands )
			{
				this.Commands.Add( command );
			}
			write( _context.Response, Json.Write( response ) );
		}

		/// <summary>The manifest numbers and URLs named in the authorize answer.</summary>
		public void addManifests( Dictionary< string, object > _response )
		{
			_response[ "assetNo" ] = 1;
			_response[ "assetUrl" ] = this.BaseUrl + "manifest/asset";
			_response[ "rawFileNo" ] = 1;
			_response[ "rawFileUrl" ] = this.BaseUrl + "manifest/raw";
		}

		/// <summary>Whether the client's version (e.g. "1.0.0"; missing or unreadable counts as oldest) is below the required one.</summary>
		private static bool olderThan( string _version, string _required )
		{
			Version version, required;
			if( !Version.TryParse( _required, out required ) )
			{
				return false;
			}
			return !Version.TryParse( _version ?? string.Empty, out version ) || version < required;
		}

		/// <summary>The shared bundle's file: a placeholder, its name zlib-compressed (the client inflates what it downloads).</summary>
		private static readonly byte[] CommonBundle = zlib( Encoding.UTF8.GetBytes( "common" ) );

		private static byte[] zlib( byte[] _bytes )
		{
			using( MemoryStream output = new MemoryStream() )
			{
				using( System.IO.Compression.ZLibStream stream = new System.IO.Compression.ZLibStream( output, System.IO.Compression.CompressionMode.Compress ) )
				{
					stream.Write( _bytes, 0, _bytes.Length );
				}
				return output.ToArray();
			}
		}

		private static void write( HttpListenerResponse _response, string _body )
		{
			byte[] bytes = Encoding.UTF8.GetBytes( _body );
			_response.StatusCode = 200;
			_response.ContentType = "application/json; charset=utf-8";
			_response.ContentLength64 = bytes.Length;
			_response.OutputStream.Write( bytes, 0, bytes.Length );
			_response.Close();
		}
	}

	public delegate object Handler( Call _call );

	/// <summary>One request being answered: its parameters, the top-level answer and the player.</summary>
	public class Call
	{
		public Server Server;
		public Dictionary< string, object > Param;
		public Dictionary< string, object > Response;
		public Player Player { get { return this.Server.Player; } }

		public Call( Server _server, Dictionary< string, object > _param, Dictionary< string, object > _response )
		{
			this.Server = _server;
			this.Param = _param;
			this.Response = _response;
		}

		public long Long( string _key ) { return Json.Long( this.Param, _key ); }
		public int Int( string _key ) { return ( int )Json.Long( this.Param, _key ); }
		public string Str( string _key ) { return Json.Str( this.Param, _key ); }
		public List< object > List( string _key ) { return this.Param.ContainsKey( _key ) ? this.Param[ _key ] as List< object > ?? new List< object >() : new List< object >(); }
		public Dictionary< string, object > Dict( string _key ) { return this.Param.ContainsKey( _key ) ? this.Param[ _key ] as Dictionary< string, object > : null; }
	}

	/// <summary>JSON to and from plain Dictionary / List / long / double / string / bool trees.</summary>
	public static class Json
	{
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static object Parse( string _text )
		{
			return MiniJSON.Json.Deserialize( _text );
		}

		public static string Write( object _value )
		{
			return JsonSerializer.Serialize< object >( _value, options );
		}

		public static long Long( Dictionary< string, object > _dict, string _key )
		{
			long value = 0;
			if( _dict != null && _dict.ContainsKey( _key ) && _dict[ _key ] != null )
			{
				double d;
				if( !long.TryParse( _dict[ _key ].ToString(), out value ) && double.TryParse( _dict[ _key ].ToString(), out d ) )
				{
					value = ( long )d;
				}
			}
			return value;
		}

		public static string Str( Dictionary< string, object > _dict, string _key )
		{
			return _dict != null && _dict.ContainsKey( _key ) && _dict[ _key ] != null ? _dict[ _key ].ToString() : string.Empty;
		}
	}

	/// <summary>The rows of the shipped master data (the JSON form that the game's Master.Add parses), by column name.</summary>
	public class MasterData
	{
		private readonly Dictionary< string, List< Dictionary< string, object > > > tables = new Dictionary< string, List< Dictionary< string, object > > >();

		public MasterData( string _path )
		{
			if( !File.Exists( _path ) )
			{
				return;
			}
			Dictionary< string, object > root = Json.Parse( File.ReadAllText( _path ) ) as Dictionary< string, object >;
			if( root == null )
			{
				return;
			}
			foreach( KeyValuePair< string, object > pair in root )
			{
				Dictionary< string, object > table = pair.Value as Dictionary< string, object >;
				if( table == null || !( table.GetValueOrDefault( "header" ) is Dictionary< string, object > header ) || !( table.GetValueOrDefault( "rows" ) is List< object > rows ) )
				{
					continue;
				}
				List< Dictionary< string, object > > list = new List< Dictionary< string, object > >();
				foreach( object row in rows )
				{
					Dictionary< string, object > data = row as Dictionary< string, object >;
					if( data == null )
					{
						continue;
					}
					Dictionary< string, object > named = new Dictionary< string, object >();
					foreach( KeyValuePair< string, object > column in header )
					{
						Dictionary< string, object > info = column.Value as Dictionary< string, object >;
						if( info != null && data.ContainsKey( column.Key ) )
						{
							named[ Json.Str( info, "name" ) ] = data[ column.Key ];
						}
					}
					list.Add( named );
				}
				this.tables[ pair.Key.Length > 2 ? pair.Key.Substring( 2 ) : pair.Key ] = list;
			}
		}

		/// <summary>Rows of a table named without its two-letter prefix ("card" for "m_card"); empty if absent.</summary>
		public List< Dictionary< string, object > > Rows( string _table )
		{
			List< Dictionary< string, object > > rows;
			return this.tables.TryGetValue( _table, out rows ) ? rows : new List< Dictionary< string, object > >();
		}
	}
}
