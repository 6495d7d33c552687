// Stand-in for the SpotBar pricing proxy, a server that cannot be had here. Serves the two GETs
// of IPricingProxyClient on loopback from prices.json. Usage: PricingProxy [port], default 5080.
using PricingProxy;

var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
using var server = new PricingProxyServer(port, Path.Combine(AppContext.BaseDirectory, "prices.json"));
server.Start();
Console.WriteLine($"Pricing proxy stand-in on http://localhost:{port}/");
await Task.Delay(Timeout.Infinite);
