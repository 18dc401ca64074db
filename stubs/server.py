# Stand-in for the access management and map services: python3 stubs/server.py PORT DATA_FILE
# The token is the operator's name.
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    def do_GET(self, password=None):
        data = json.load(open(sys.argv[2]))
        path, name = self.path.strip("/"), self.headers["Token"]
        account = data["accounts"].get(name)
        if path == "logoff":
            self.answer(200, True)
        elif not account or path == "logon" and data["passwords"][name] != password:
            self.answer(401, None)
        else:
            self.answer(200, dict(account, Token=name) if path in ("logon", "session") else data[path])

    def do_POST(self):
        self.do_GET(self.rfile.read(int(self.headers["Content-Length"])).decode())

    def answer(self, status, value):
        self.send_response(status)
        self.end_headers()
        self.wfile.write(json.dumps(value).encode())


server = ThreadingHTTPServer(("localhost", int(sys.argv[1])), Handler)
print("listening", flush=True)
server.serve_forever()
