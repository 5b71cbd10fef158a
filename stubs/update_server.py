#!/usr/bin/env python3
"""Stand-in for garnolor's update server (the real one is not part of this program).

POST /api/GetPCVision checks the signature check = md5(timestamp + secret) and, when the
newest package in the packages folder is newer than the client's major.minor.revision,
answers with its link; GET /packages/<file> serves that package's bytes.
Packages are named <name>-<major>.<minor>.<revision>.<ext>, for example MyApp-1.2.0.zip.

  python3 stubs/update_server.py --port 8080 --packages DIR [--secret YOUR_SECRET] [--rate KB]
"""
import argparse, hashlib, json, os, re, time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote

PACKAGE = re.compile(r"^.+-(\d+)\.(\d+)\.(\d+)\.\w+$")


def newest(folder):
    found = [(tuple(int(n) for n in m.groups()), name) for name in os.listdir(folder)
             for m in [PACKAGE.match(name)] if m]
    return max(found) if found else (None, None)


class Handler(BaseHTTPRequestHandler):
    def answer(self, code, body=b"", kind="application/json", length=None):
        self.send_response(code)
        self.send_header("Content-Type", kind)
        self.send_header("Content-Length", str(len(body) if length is None else length))
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        if self.path != "/api/GetPCVision":
            return self.answer(404)
        length = int(self.headers.get("Content-Length", 0))
        form = {k: v[0] for k, v in parse_qs(self.rfile.read(length).decode()).items()}
        check = hashlib.md5((form.get("timestamp", "") + args.secret).encode()).hexdigest()
        if form.get("check") != check:
            reply = {"code": 0, "msg": "check failed", "data": None}
        else:
            version, name = newest(args.packages)
            client = tuple(int(form.get(k) or 0) for k in ("major", "minor", "revision"))
            data = None
            if version is not None and version > client:
                path = os.path.join(args.packages, name)
                data = {"language": form.get("language"), "update": "packages/" + name, "setup": name,
                        "ctime": time.strftime("%Y-%m-%d %H:%M:%S", time.localtime(os.path.getmtime(path))),
                        "major": version[0], "minor": version[1], "revision": version[2]}
            reply = {"code": 1, "msg": "new version" if data else "up to date",
                     "data": {"nums": 1 if data else 0, "data": data}}
        self.answer(200, json.dumps(reply).encode())

    def do_GET(self):
        name = os.path.basename(unquote(self.path[len("/packages/"):])) if self.path.startswith("/packages/") else ""
        path = os.path.join(args.packages, name)
        if not name or not os.path.isfile(path):
            return self.answer(404)
        self.answer(200, kind="application/octet-stream", length=os.path.getsize(path))
        with open(path, "rb") as f:
            for chunk in iter(lambda: f.read(64 * 1024), b""):
                self.wfile.write(chunk)
                if args.rate:
                    time.sleep(len(chunk) / 1024.0 / args.rate)


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description="garnolor update server stand-in")
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--packages", required=True, help="folder of <name>-<major>.<minor>.<revision>.<ext> files")
    parser.add_argument("--secret", default="YOUR_SECRET", help="the secret shared with the client")
    parser.add_argument("--rate", type=float, default=0, help="KB per second to send packages at (0: no limit)")
    args = parser.parse_args()
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
