"""Stand-in for the server's TCP packet protocol, for this machine only.

Listens on 127.0.0.1:15123 and answers one connection at a time per thread. A request is a
four-digit length and that many UTF-8 bytes: client version (15), download code (6), server
version (15), server field (6), opcode (2), subcode (2), response flag (2), timeout (4),
result (4), body type (1), body length (4) and the body. Replies use the same layout.
  01 login, body "userid,md5(password)" checked against users.csv: 1000 with a new registration
     id as body, or 1011.
  03 version check, body the package name: when <folder>/packages/<version>/<name> exists for a
     version other than the client's, 2000 with eight digits (a number the client doesn't use,
     00000000) and the name as body, then ten digits of length and the bytes; else 1000 with an
     empty body.
  12 file name, body the destination path, followed by ten digits of length and the bytes: stored
     under <folder>/received/, then checked to open as a zip with the session's registration id:
     1000, 1015 (not signed on), 1016 (a path outside the folder) or 1010 (not such a zip).
  99 closes the connection; any other opcode gets 1020.
The folder is the first argument, /tmp/VeldeRelServer by default.
Start: python3 stubs/tcpserver.py [folder]
"""
import hashlib
import os
import socketserver
import sys
import time
import uuid
import zipfile

sys.path.insert(0, os.path.dirname(os.path.abspath(__file__)))
from servlet import load_users  # noqa: E402

FOLDER = os.path.abspath(sys.argv[1] if len(sys.argv) > 1 else "/tmp/VeldeRelServer")
SERVER_VERSION = "1.0.0"


def read_exact(sock, count):
    data = b""
    while len(data) < count:
        chunk = sock.recv(count - len(data))
        if not chunk:
            raise ConnectionError("closed")
        data += chunk
    return data


class Handler(socketserver.BaseRequestHandler):
    def reply(self, head, opcode, result, body=""):
        body_bytes = body.encode("utf-8")
        data = (head[0:21] + "%-15s%-6s" % (SERVER_VERSION, "") + opcode + "02" + "02" + "5000"
                + result + "1" + "%04d" % len(body_bytes)).encode("utf-8") + body_bytes
        self.request.sendall(b"%04d" % len(data) + data)

    def handle(self):
        reguid = ""
        while True:
            try:
                data = read_exact(self.request, int(read_exact(self.request, 4)))
            except (ConnectionError, ValueError):
                return
            head = data[0:61].decode("utf-8")
            opcode = head[42:44]
            body = data[61:61 + int(head[57:61])].decode("utf-8")
            if opcode == "99":
                return
            if opcode == "01":
                userid, _, digest = body.partition(",")
                user = load_users().get(userid)
                if user and hashlib.md5(user[0].encode("ascii", "replace")).hexdigest() == digest:
                    reguid = uuid.uuid4().hex[:16]
                    self.reply(head, opcode, "1000", reguid)
                else:
                    self.reply(head, opcode, "1011")
            elif opcode == "03":
                self.version_check(head, opcode, body)
            elif opcode == "12":
                self.reply(head, opcode, self.receive_file(body, reguid))
            else:
                self.reply(head, opcode, "1020")

    def version_check(self, head, opcode, name):
        packages = os.path.join(FOLDER, "packages")
        client_version = head[0:15].strip()
        for version in sorted(os.listdir(packages)) if os.path.isdir(packages) else []:
            path = os.path.join(packages, version, name)
            if version != client_version and name and os.path.isfile(path):
                self.reply(head, opcode, "2000", "00000000" + name)
                time.sleep(0.5)  # the client reads the reply in one receive, then the length
                with open(path, "rb") as f:
                    content = f.read()
                self.request.sendall(b"%010d" % len(content) + content)
                return
        self.reply(head, opcode, "1000")

    def receive_file(self, dest, reguid):
        content = read_exact(self.request, int(read_exact(self.request, 10)))
        received = os.path.join(FOLDER, "received")
        path = os.path.normpath(os.path.join(received, dest.lstrip("/")))
        if not reguid:
            return "1015"
        if not path.startswith(received + os.sep):
            return "1016"
        os.makedirs(os.path.dirname(path), exist_ok=True)
        with open(path, "wb") as f:
            f.write(content)
        try:
            with zipfile.ZipFile(path) as z:
                z.setpassword(reguid.encode("ascii"))
                if z.testzip() is not None:
                    return "1010"
        except (zipfile.BadZipFile, RuntimeError):
            return "1010"
        return "1000"


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    Server(("127.0.0.1", 15123), Handler).serve_forever()
