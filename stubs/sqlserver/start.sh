# Sourced by the README's commands: builds the SQL Server stand-in, starts it on 127.0.0.1:1433
# with a fresh data folder, waits until it listens, and stops it when the calling script exits.
sqlserver_dir=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
dotnet build "$sqlserver_dir/sqlserver.csproj" -c Release -v q -nologo
sqlserver_data=$(mktemp -d)
dotnet "$sqlserver_dir/bin/Release/net10.0/sqlserver.dll" 1433 "$sqlserver_data" &
sqlserver_pid=$!
trap 'kill $sqlserver_pid 2>/dev/null; rm -rf "$sqlserver_data"' EXIT
until (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null; do
    kill -0 $sqlserver_pid
    sleep 0.2
done
