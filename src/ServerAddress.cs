/*
 * Where the game's servers are: one setting, the GAME_SERVER environment variable (host:port),
 * pointing at this machine unless it is set.
 */
using System;

public static class ServerAddress
{
	public static readonly string Host = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:8084";
	public static readonly string Url = "http://" + Host;
}
