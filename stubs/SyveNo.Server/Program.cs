// Replacement for the travel back end (not the product's server): starts both addresses; see ServerApp.
SyveNo.Server.ServerApp.Build(args).Run();
