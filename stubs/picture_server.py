# Stand-in for the picture server that the phone app asks for its pictures
# (http://fibo.example/crafty/pngr.php?i=N): draws the N-th Fibonacci number as a PNG.
# Listens on 127.0.0.1:8080 and also takes the whole address in the request line, as a proxy
# does, so that http_proxy=http://127.0.0.1:8080 points the app here.
import io
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

from PIL import Image, ImageDraw


def fibonacci(n):
    a, b = 0, 1
    for _ in range(n):
        a, b = b, a + b
    return a


def picture(text):
    image = Image.new('L', (6 * len(text) + 8, 19), 255)
    ImageDraw.Draw(image).text((4, 4), text, fill=0)
    image = image.resize((image.width * 4, image.height * 4))
    png = io.BytesIO()
    image.save(png, 'PNG')
    return png.getvalue()


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        index = parse_qs(url.query).get('i', [''])[0]
        if url.path != '/crafty/pngr.php':
            self.send_error(404)
        elif not index.isdigit():
            self.send_error(400)
        else:
            body = picture(str(fibonacci(int(index))))
            self.send_response(200)
            self.send_header('Content-Type', 'image/png')
            self.send_header('Content-Length', str(len(body)))
            self.end_headers()
            self.wfile.write(body)


HTTPServer(('127.0.0.1', 8080), Handler).serve_forever()
